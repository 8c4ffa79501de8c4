/*
 * Exercises GameManager's badge bookkeeping and per-planet tables directly, plus one walk from the
 * menus into a stage. GameDataModel records feed CalcBadgets. EndStage compares a run's time,
 * Damage and Budget against the stage limits and saves better bests. The limit and gravity getters
 * are checked value by value.
 */
using Xunit;
using static GameManager.PLanetType;

public class ProgressTests : GameTest
{
    [Fact]
    public void BadgesAreCountedOverAllFourPlanetsPlusBoughtCoins()
    {
        Saved.SetCompletedStage(Moon, 1, true);
        Saved.SetBestTime(Mars, 8, 14);
        Saved.SetBestDamage(Europa, 5, 6);
        Saved.SetCompletedStage(Titan, 8, true);
        Saved.SetBestTime(Titan, 8, 70);
        Saved.SetBestDamage(Titan, 8, 51);
        Saved.SetBestBudget(Titan, 8, 5000);
        Saved.AddedCoins = 20;
        Game.CalcBadgets();
        // Moon 1 is completed and gives 1. Mars 8's best time of 14 equals its time limit and
        // gives 1 without completion. Europa gives 0 and Titan 8 gives 3. With 20 coins the total
        // is 1+1+0+3+20 = 25.
        Assert.Equal((1, 1, 0, 3), (Game.CalcBadgets(Moon), Game.CalcBadgets(Mars), Game.CalcBadgets(Europa), Game.CalcBadgets(Titan)));
        Assert.Equal(25, Game.TotalBadgets);
        Run("click 640 360");
        Assert.Contains("label [1164 12 60x32] 25", Shown);
        Assert.Contains("1/32", Shown);
    }

    [Fact]
    public void OnlyTheRunThatFirstMeetsALimitEarnsItsBadgeAndOnlyBetterBestsAreSaved()
    {
        Game.Planet = Moon;
        Game.Stage = 1;
        // ResetTimeStamp starts the run clock, so EndStage sees an elapsed time near zero, well
        // inside Moon 1's 9 s limit.
        Game.ResetTimeStamp();
        Game.Damage = 30;
        Game.Budget = 400;
        Game.EndStage(true);
        // Moon 1's limits are 500 cost, 20 damage and 9 s. Cost 400 and the short time qualify but
        // damage 30 does not, so success, time and budget badges are earned: 3 in all.
        Assert.Equal((true, true, false, true), (Game.EarnedSuccessBadget, Game.EarnedTimeBadget, Game.EarnedDamageBadget, Game.EarnedBudgetBadget));
        Assert.Equal((3, 3), (Game.EarnedBadgets, Game.TotalBadgets));

        Game.ResetTimeStamp();
        Game.Damage = 10;
        Game.Budget = 450;
        Game.EndStage(true);
        // Damage 10 meets the limit for the first time and earns only that badge. The other badges
        // were already earned, so the total rises to 4.
        Assert.Equal((false, false, true, false), (Game.EarnedSuccessBadget, Game.EarnedTimeBadget, Game.EarnedDamageBadget, Game.EarnedBudgetBadget));
        Assert.Equal((1, 4), (Game.EarnedBadgets, Game.TotalBadgets));
        // Bests keep the lower value: damage drops to 10, but budget stays 400 because 450 is
        // higher.
        Assert.Equal((10, 400), (Saved.GetBestDamage(Moon, 1), Saved.GetBestBudget(Moon, 1)));

        Game.Stage = 2;
        Game.Damage = 0;
        Game.Budget = 100;
        // A failed run records no bests or completion, earns nothing and leaves the total at 4.
        Game.EndStage(false);
        Assert.False(Game.Completed);
        Assert.False(Saved.IsStageCompleted(Moon, 2));
        Assert.Equal((null, null, null), (Saved.GetBestTime(Moon, 2), Saved.GetBestDamage(Moon, 2), Saved.GetBestBudget(Moon, 2)));
        Assert.Equal((0, 4), (Game.EarnedBadgets, Game.TotalBadgets));
    }

    [Fact]
    public void LimitsFollowThePlanetAndStageTables()
    {
        // Stages 9 and 0 lie outside the menu's 1 to 8 and still return the values checked below.
        Assert.Equal((500, 20, 9), (Game.GetBudgetLimit(Moon, 1), Game.GetDamageLimit(Moon, 1), Game.GetTimeLimit(Moon, 1)));
        Assert.Equal((2000, 0, 14), (Game.GetBudgetLimit(Mars, 8), Game.GetDamageLimit(Mars, 8), Game.GetTimeLimit(Mars, 8)));
        Assert.Equal((1000, 65, 95), (Game.GetBudgetLimit(Europa, 8), Game.GetDamageLimit(Europa, 8), Game.GetTimeLimit(Europa, 8)));
        Assert.Equal((3000, 0, 30), (Game.GetBudgetLimit(Titan, 5), Game.GetDamageLimit(Titan, 5), Game.GetTimeLimit(Titan, 5)));
        Assert.Equal((1000, 0, 10), (Game.GetBudgetLimit(Moon, 9), Game.GetDamageLimit(Moon, 9), Game.GetTimeLimit(Moon, 9)));
        Assert.Equal((1000, 0, 0), (Game.GetBudgetLimit(Titan, 0), Game.GetDamageLimit(Titan, 0), Game.GetTimeLimit(Titan, 0)));
        // Only Titan allows rockets: two for stages 1 and 8, none for stage 9.
        Assert.Equal((2, 2, 0), (Game.GetRocketLimit(Titan, 1), Game.GetRocketLimit(Titan, 8), Game.GetRocketLimit(Titan, 9)));
        Assert.Equal((0, 0, 0), (Game.GetRocketLimit(Moon, 1), Game.GetRocketLimit(Mars, 1), Game.GetRocketLimit(Europa, 1)));
        Assert.Equal((-6f, -9f, -4f, -11f), (Game.GetGravity(Moon), Game.GetGravity(Mars), Game.GetGravity(Europa), Game.GetGravity(Titan)));
    }

    [Fact]
    public void PlayingAStageShowsHelpOnceResetsTheRunAndSetsThePlanetsGravity()
    {
        // Gravity and run state are set to other values first, so the checks below show that
        // entering the stage resets them.
        UnityEngine.Physics2D.gravity = UnityEngine.Vector2.zero;
        Game.Damage = 40;
        Game.Fuel = 3;
        Game.Completed = true;
        Run("click 640 360", "click 200 240", "click 440 260");
        Assert.Equal("HelpScene", Scene);
        Run("click 640 360");
        Assert.Equal("ScenePolygon", Scene);
        Assert.Equal(-6f, UnityEngine.Physics2D.gravity.y);
        Assert.Equal((0, 50f, false, 1), (Game.Damage, Game.Fuel, Game.Completed, Game.Stage));
        // The help screen shows only on the first entry. Replaying from the levels button goes
        // straight to ScenePolygon.
        Run("click 84 84", "click 440 260");
        Assert.Equal("ScenePolygon", Scene);
    }
}
