/*
 * Checks when a finished stage sets the ad flag and when that flag shows or clears an ad. Some
 * tests call EndStage directly with chosen GameManager state, and others click through the stage
 * screens. UnityEngine.Random is seeded before each EndStage, so its random part gives the same
 * answer every time. For example, Mars stage 1 sets the flag with seed 0 but not with seed 1.
 */
using Xunit;
using static GameManager.PLanetType;

public class AdTests : GameTest
{
    /// <summary>
    /// The flag is cleared first, so the result reflects only this EndStage(true) call. Random is
    /// seeded just before that call.
    /// </summary>
    private static bool FlagsAfterSuccess(GameManager.PLanetType planet, int stage, int seed)
    {
        Game.ShowAd = false;
        Game.Planet = planet;
        Game.Stage = stage;
        UnityEngine.Random.InitState(seed);
        Game.EndStage(true);
        return Game.ShowAd;
    }

    [Fact]
    public void AFlaggedAdShowsAtTheNextStagesStart()
    {
        Saved.SetCompletedStage(Moon, 2, true);
        EnterStage(Moon, 3);
        Run("click 1196 360");
        UnityEngine.Random.InitState(0);
        Run("finish");
        Assert.True(Game.ShowAd);
        string output = ConsoleOf(() => Run("click 1196 360"));
        Assert.Equal(4, Game.Stage);
        Assert.Contains("ad shown", output);
    }

    [Fact]
    public void TheAdFlagFollowsStagePlanetSuccessAndRemovedAds()
    {
        Assert.False(FlagsAfterSuccess(Moon, 1, 0));
        Assert.False(FlagsAfterSuccess(Moon, 2, 0));
        Assert.True(FlagsAfterSuccess(Moon, 3, 0));
        Assert.True(FlagsAfterSuccess(Mars, 1, 0));
        Assert.False(FlagsAfterSuccess(Mars, 1, 1));
        UnityEngine.Random.InitState(0);
        Game.EndStage(false);
        Assert.False(Game.ShowAd);
        Saved.HasRemovedAds = true;
        Assert.False(FlagsAfterSuccess(Titan, 5, 0));
    }

    [Fact]
    public void ReplayingAStageClearsTheFlagAndRemovedAdsStopTheAd()
    {
        Saved.SetCompletedStage(Moon, 3, true);
        EnterStage(Moon, 3);
        Game.ShowAd = true;
        // Stage 3 is completed. Going back to it, or to stage 1, through the levels button clears
        // a set flag without showing the ad.
        Assert.DoesNotContain("ad shown", ConsoleOf(() => Run("click 84 84", StageButton(3))));
        Assert.False(Game.ShowAd);
        Game.ShowAd = true;
        Assert.DoesNotContain("ad shown", ConsoleOf(() => Run("click 84 84", StageButton(1))));
        Assert.False(Game.ShowAd);
        Game.ShowAd = true;
        Saved.HasRemovedAds = true;
        Assert.DoesNotContain("ad shown", ConsoleOf(() => Run("click 84 84", StageButton(3))));
        Assert.Equal((3, true), (Game.Stage, Game.ShowAd));
        Saved.HasRemovedAds = false;
        // With ads no longer removed, picking stage 4 shows the ad and enters that stage.
        Assert.Contains("ad shown", ConsoleOf(() => Run("click 84 84", StageButton(4))));
        Assert.Equal(4, Game.Stage);
    }
}
