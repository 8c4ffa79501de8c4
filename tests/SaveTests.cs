/*
 * Checks that a built design survives leaving and re-entering a stage. Design flattens the
 * BuildingHandler into one string: anchor names and positions, joint ends and materials, wheel
 * hosts and motor flags, and rocket hosts and start rotations. Comparing two strings compares
 * whole designs in list order.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using UnityEngine;
using Xunit;
using static GameManager.PLanetType;

public class SaveTests : GameTest
{
    private static string Design()
    {
        BuildingHandler h = Handler;
        return string.Join(" ", h.Anchors.Select(a => a.name + "@" + a.transform.position)
            .Concat(h.AllJoints.Select(j => j.a.name + "-" + j.b.name + ":" + j.JMaterial))
            .Concat(h.Wheels.Select(w => w.GetComponent<HingeJoint2D>().connectedBody.name + ":" + w.GetComponent<Wheel>().IsMotored))
            .Concat(h.Rockets.Select(r => r.GetComponent<Rocket>().ParentAnchor.name + ":" + r.GetComponent<Rocket>().StartRotation)));
    }

    [Fact]
    public void TheLevelsButtonSavesTheDesignAndTheStageRebuildsIt()
    {
        EnterMoon1();
        // The levels button saves the design. Re-entering rebuilds anchors, joints and wheels in
        // the same order and shows two struts.
        Run("drag 524 338 600 440", "drag 600 440 755 338", "click 700 636", "click 600 440");
        string built = Design();
        Run("click 84 84");
        Assert.Equal("stageMenu", Scene);
        Run(StageButton(1));
        Assert.Equal("ScenePolygon", Scene);
        Assert.Equal(built, Design());
        Assert.Equal(2, Shown.Split('\n').Count(l => l.Contains("strut")));
    }

    [Fact]
    public void EscapeSavesSpringsRollWheelsAndTurnedRocketsAndAnUnsavedStageLoadsEmpty()
    {
        EnterStage(Titan, 1);
        Run("click 484 636", "drag 524 338 600 440", "click 772 636", "click 600 440");
        // Two clicks at 800 274 on the placed rocket leave it at -60. Escape saves the spring
        // material, plain wheel and rotation as well.
        Run("click 916 636", "click 755 338", "click 800 274", "click 800 274");
        Assert.Equal(-60, Handler.Rockets[0].GetComponent<Rocket>().StartRotation);
        string built = Design();
        Run("key Escape");
        Assert.Equal("stageMenu", Scene);
        Run(StageButton(1));
        Assert.Equal(built, Design());

        // Titan stage 2 was never saved, so its load gives four empty lists.
        Saved.LoadStage(out List<AnchorData> anchors, out List<WheelData> wheels, out List<JointData> joints, out List<RocketData> rockets, 2, Titan);
        Assert.Empty(anchors);
        Assert.Empty(wheels);
        Assert.Empty(joints);
        Assert.Empty(rockets);
    }

    [Fact]
    public void AStrutBetweenTheTwoFixedAnchorsComesBackLikeAnyOther()
    {
        EnterMoon1();
        // A strut straight between fixed0 and fixed1 comes back with the same design and the same
        // cost.
        Run("drag 524 338 755 338");
        string built = Design();
        int cost = Game.Budget;
        Run("click 84 84", StageButton(1));
        Assert.Equal(built, Design());
        Assert.Equal(cost, Game.Budget);
    }
}
