/*
 * Walks the main, planet and stage menus by clicking fixed screen points. It checks the active
 * scene name, the Shown text of the drawn GUI, and which planets and stages are open. Planets open
 * from the badge total recomputed by CalcBadgets or from HasUnlockedLevels. Stages open from the
 * completed-stage records. The last test follows the single MenuMusicHandler across scene loads.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static GameManager.PLanetType;

public class MenuTests : GameTest
{
    [Fact]
    public void PlayLeadsToThePlanetMenu()
    {
        Run("click 640 360");
        Assert.Equal("planetMenu", Scene);
    }

    [Fact]
    public void PlanetMenuShowsProgressOpensOnlyTheMoonAndGoesBack()
    {
        Run("click 640 360");
        string shown = Shown;
        // The top-right label shows the badge total. Three planets carry an UNLOCK line, so only
        // the Moon is open.
        Assert.Contains("label [1164 12 60x32] 0", shown);
        Assert.Contains("0/32", shown);
        Assert.Equal(3, shown.Split('\n').Count(l => l.Contains("UNLOCK")));
        Assert.Contains("label [490.3 468 30x28] 20", shown);
        // Clicking the locked planet under the 20 label leaves the scene unchanged. Escape and the
        // button at 84 84 both go back to the main menu.
        Run("click 492 468");
        Assert.Equal("planetMenu", Scene);
        Run("key Escape");
        Assert.Equal("menu", Scene);
        Run("click 640 360", "click 84 84");
        Assert.Equal("menu", Scene);
        Run("click 640 360", "click 200 240");
        Assert.Equal("stageMenu", Scene);
        Assert.Equal(Moon, Game.Planet);
    }

    [Fact]
    public void PlanetsOpenAt20And45And60BadgesOrWhenAllLevelsAreUnlocked()
    {
        Run("click 640 360");
        PlanetMenu menu = Find<PlanetMenu>();
        // Each tuple gives a badge total and whether Mars, Europa and Titan should be open. The
        // rows sit on both sides of 20, 45 and 60, which pins the thresholds as at-least tests:
        // for example, 44 keeps Europa closed and 45 opens it.
        foreach ((int badges, bool mars, bool europa, bool titan) in new[] { (19, false, false, false), (20, true, false, false), (44, true, false, false), (45, true, true, false), (59, true, true, false), (60, true, true, true) })
        {
            Saved.AddedCoins = badges;
            Game.CalcBadgets();
            Assert.Equal((mars, europa, titan), (menu.IsMarsEnabled, menu.IsEuropaEnabled, menu.IsTitanEnabled));
        }
        Saved.AddedCoins = 0;
        Game.CalcBadgets();
        // With no badges, the unlock flag alone opens all three planets, and 1024 432 then enters
        // Titan's stage menu.
        Saved.HasUnlockedLevels = true;
        Assert.True(menu.IsMarsEnabled && menu.IsEuropaEnabled && menu.IsTitanEnabled);
        Run("click 1024 432");
        Assert.Equal("stageMenu", Scene);
        Assert.Equal(Titan, Game.Planet);
    }

    [Fact]
    public void StageMenuPlaysOpenStagesOnlyAndGoesBack()
    {
        Run("click 640 360", "click 200 240");
        // On a fresh save only stage 1 is open, so clicking stage 2 leaves the scene unchanged.
        Assert.Contains("1 {OpenSkin}", Shown);
        Assert.Contains("2 {DisabledSkin}", Shown);
        Run(StageButton(2));
        Assert.Equal("stageMenu", Scene);
        Run("key Escape");
        Assert.Equal("planetMenu", Scene);
        Run("click 200 240", "click 84 84");
        Assert.Equal("planetMenu", Scene);
        // A first play of stage 1 goes through HelpScene and sets Game.Stage to 1.
        Run("click 200 240", StageButton(1));
        Assert.Equal("HelpScene", Scene);
        Assert.Equal(1, Game.Stage);
    }

    [Fact]
    public void AStageOpensWhenThePreviousIsCompletedOrAllLevelsAreUnlocked()
    {
        Saved.SetCompletedStage(Moon, 3, true);
        Run("click 640 360", "click 200 240");
        string shown = Shown;
        // Completing stage 3 opens stage 4 but not 2 or 5. The completed stage shows one earned
        // small badge and three missing ones.
        Assert.Contains("3 {CompletedSkin}", shown);
        Assert.Contains("4 {OpenSkin}", shown);
        Assert.Contains("2 {DisabledSkin}", shown);
        Assert.Contains("5 {DisabledSkin}", shown);
        Assert.Single(shown.Split('\n'), l => l.Contains("Textures/completed_badge_small"));
        Assert.Equal(3, shown.Split('\n').Count(l => l.Contains("Textures/uncomplete_badge_small")));
        Saved.HasUnlockedLevels = true;
        // A frame passes before Shown is read, so the stage menu is drawn with the new flag.
        Run("wait 1");
        Assert.Contains("8 {OpenSkin}", Shown);
        Run(StageButton(8));
        Assert.Equal("HelpScene", Scene);
        Assert.Equal(8, Game.Stage);
    }

    [Fact]
    public void MenuMusicPlaysInTheMenusStopsForAStageAndIsKeptOnce()
    {
        Run("click 640 360", "key Escape");
        Assert.Equal("menu", Scene);
        // After the main menu loads a second time there is still exactly one MenuMusicHandler.
        Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(MenuMusicHandler)));
        Run("click 640 360", "click 200 240");
        AudioSource music = MenuMusicHandler.Instance.GetComponent<AudioSource>();
        Assert.True(music.isPlaying);
        Run("click 440 260", "click 640 360");
        Assert.Equal("ScenePolygon", Scene);
        // The music stops in the stage scene and plays again back in the stage menu, from the same
        // single object.
        Assert.False(music.isPlaying);
        Run("click 84 84");
        Assert.Equal("stageMenu", Scene);
        Assert.True(music.isPlaying);
        Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(MenuMusicHandler)));
    }
}
