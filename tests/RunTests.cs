/*
 * Plays built rovers through the run phase, with 1196 360 as the play button. Frames advance
 * through "wait n", Press and Release. The tests check how GameManager's IsGameOn, Damage, Fuel
 * and CantHurt react. They also check wheels, rockets, the camera, dust particles and sounds,
 * driving collisions through SendMessage and reading sound lines from the console.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static GameManager.PLanetType;

public class RunTests : GameTest
{
    /// <summary>Moon stage 1 with a strut to a new anchor carrying a motor wheel.</summary>
    private static void BuildMoonRover()
    {
        EnterMoon1();
        Run("drag 524 338 600 440", "click 700 636", "click 600 440");
    }

    [Fact]
    public void PlayStartsTheRunAfterTheDelayAndReplayBuildAndEscapeAnswer()
    {
        BuildMoonRover();
        // After the click the run is live and damage counts, and the toolbar shows replay instead
        // of trash.
        Run("click 1196 360");
        Assert.True(Game.IsGameOn);
        Assert.False(Game.CantHurt);
        string shown = Shown;
        Assert.Contains("Health: 100%", shown);
        Assert.Contains("Textures/replay", shown);
        Assert.DoesNotContain("Textures/trash", shown);
        // 84 372 is replay. It stops the run and returns to building.
        Run("click 84 372");
        Assert.False(Game.IsGameOn);
        Assert.Contains("Textures/play", Shown);
        // Clicking 84 228, where trash sits while building, leaves the run going. Escape then ends
        // the run but keeps the stage scene.
        Run("click 1196 360", "click 84 228");
        Assert.True(Game.IsGameOn);
        Run("key Escape");
        Assert.False(Game.IsGameOn);
        Assert.Equal("ScenePolygon", Scene);
    }

    [Fact]
    public void FinishingCompletesTheStageWithItsBadgesAndPlayGoesToTheNext()
    {
        BuildMoonRover();
        // "finish" completes the run at once. All four Moon 1 badges are earned, so this rover's
        // cost is within the 500 limit.
        Run("click 1196 360", "finish");
        Assert.True(Game.Completed);
        Assert.Equal((4, 4), (Game.EarnedBadgets, Game.TotalBadgets));
        Assert.True(Saved.IsStageCompleted(Moon, 1));
        Assert.Equal(Game.Budget, Saved.GetBestBudget(Moon, 1));
        Assert.Equal(0, Saved.GetBestDamage(Moon, 1));
        // Play on a completed stage moves to the next stage and clears Completed. The stage menu
        // then shows four earned small badges.
        Run("click 1196 360");
        Assert.Equal("ScenePolygon", Scene);
        Assert.Equal(2, Game.Stage);
        Assert.False(Game.Completed);
        Run("click 84 84");
        Assert.Equal(4, Shown.Split('\n').Count(l => l.Contains("Textures/completed_badge_small")));
    }

    [Fact]
    public void TheBadgeGoalsAndTheMiniMapShowWhileHeld()
    {
        EnterMoon1();
        // Holding 1196 84 shows the Moon 1 goals from the limit tables until release. Holding 1196
        // 636 shows the stage map the same way. Neither press builds an anchor.
        Press(1196, 84, 3);
        string shown = Shown;
        Assert.Contains("Damage <= 20", shown);
        Assert.Contains("Cost <= 500", shown);
        Assert.Contains("Time <= 9 s", shown);
        Release();
        Assert.DoesNotContain("Cost <= 500", Shown);
        Press(1196, 636, 3);
        Assert.Contains("Stages/moon_map_1", Shown);
        Release();
        Assert.DoesNotContain("moon_map_1", Shown);
        Assert.Equal(2, Handler.Anchors.Count);
    }

    [Fact]
    public void ThrustSpendsTenFuelASecondAndNothingWithoutFuel()
    {
        EnterStage(Titan, 1);
        Run("click 916 636", "click 524 338", "click 1196 360");
        Rigidbody2D rocket = Handler.Rockets[0].GetComponent<Rigidbody2D>();
        // 60 frames of thrust are one second, so fuel drops from 50 to 50 − 10 = 40 and the rocket
        // gains speed.
        Press(640, 636, 60);
        Release();
        Assert.Equal(40f, Game.Fuel, 3);
        Assert.NotEqual(Vector2.zero, rocket.velocity);
        // With no fuel, thrust leaves fuel at zero and the rocket's velocity unchanged.
        Game.Fuel = 0;
        Vector2 before = rocket.velocity;
        Press(640, 636, 60);
        Release();
        Assert.Equal(0f, Game.Fuel);
        Assert.Equal(before, rocket.velocity);
    }

    [Fact]
    public void DamageOf100FadesAndRestartsTheRun()
    {
        BuildMoonRover();
        Run("click 1196 360");
        // Damage reaching 100 ends the run within a frame and resets damage, staying in the stage
        // scene.
        Game.Damage = 100;
        Run("wait 1");
        Assert.False(Game.IsGameOn);
        Assert.Equal(0, Game.Damage);
        Assert.Equal("ScenePolygon", Scene);
    }

    [Fact]
    public void AJoltOfTheChassisHurtsOnlyDuringALiveRun()
    {
        BuildMoonRover();
        Rigidbody2D chassis = GameObject.Find("Chassis").GetComponent<Rigidbody2D>();
        // Before play a jolt does no damage. With CantHurt set, stopping the chassis from 2 to 0
        // does no damage either.
        chassis.velocity = new Vector2(2, 0);
        Run("wait 1");
        Assert.Equal(0, Game.Damage);
        Run("click 1196 360");
        Game.CantHurt = true;
        chassis.velocity = Vector2.zero;
        Run("wait 1");
        Assert.Equal(0, Game.Damage);
        Game.CantHurt = false;
        // In a live run with CantHurt clear, the change from 0 to 2 costs 7 damage.
        chassis.velocity = new Vector2(2, 0);
        Run("wait 1");
        Assert.Equal(7, Game.Damage);
    }

    [Fact]
    public void MotorWheelsDriveOnlyWhilePressedDuringARun()
    {
        BuildMoonRover();
        HingeJoint2D motor = Handler.Wheels[0].GetComponent<HingeJoint2D>();
        // A press before play leaves the motor off. During a run the motor is on only while the
        // press lasts.
        Press(900, 360, 3);
        Assert.False(motor.useMotor);
        Release();
        Run("click 1196 360");
        Assert.False(motor.useMotor);
        Press(900, 360, 3);
        Assert.True(motor.useMotor);
        Release();
        Assert.False(motor.useMotor);
    }

    [Fact]
    public void ARunZoomsOutRollingWheelsRaiseDustAndSoundAndHardGroundHitsBang()
    {
        BuildMoonRover();
        // 60 frames of a run zoom the camera out past a size of 5.3.
        Run("click 1196 360", "wait 60");
        Assert.True(Camera.main.orthographicSize > 5.3f);
        GameObject ground = GameObject.Find("Ground");
        GameObject wheel = Handler.Wheels[0];
        wheel.GetComponent<Rigidbody2D>().velocity = new Vector2(2, 0);
        // The wheel touches ground at speed 2, which plays the wheel sound and starts dust.
        // Stopping the wheel turns emission off.
        wheel.SendMessage("OnCollisionEnter2D", new Collision2D(ground, Vector2.zero));
        Assert.Contains("sound: wheels", ConsoleOf(() => Run("wait 1")));
        ParticleSystem dust = Find<ParticleSystem>();
        Assert.True(dust.isPlaying && dust.enableEmission);
        wheel.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        Run("wait 1");
        Assert.False(dust.enableEmission);

        GameObject chassis = GameObject.Find("Chassis");
        // A chassis hit with vector (0, 0.5) is too soft for a bang. (0, 3) plays it.
        Assert.DoesNotContain("bang", ConsoleOf(() => chassis.SendMessage("OnCollisionEnter2D", new Collision2D(ground, new Vector2(0, 0.5f)))));
        Assert.Contains("sound: Sounds/bang", ConsoleOf(() => chassis.SendMessage("OnCollisionEnter2D", new Collision2D(ground, new Vector2(0, 3)))));

        // A follow camera whose ground is not set yet still zooms.
        GameObject early = new GameObject("Early");
        early.AddComponent<Camera>();
        early.AddComponent<Camera2DFollow>().SetSize(8);
        Run("wait 30");
        Assert.Empty(EngineLoop.Errors);
        Assert.True(early.GetComponent<Camera>().orthographicSize > 5.3f);
    }

    [Fact]
    public void WheelDustIsThePlanetsOwn()
    {
        EnterMoon1();
        // A motor wheel is placed on Moon 1, then Mars stage 1 is entered through the levels
        // button. The new wheel's dust uses the Mars material.
        Run("click 700 636", "click 524 338", "click 84 84");
        Game.Planet = Mars;
        Run(StageButton(1), "click 700 636", "click 524 338");
        Assert.Equal(Mars, Game.Planet);
        Assert.Equal("Materials/mars_dust", Find<ParticleSystemRenderer>().material.name);
    }
}
