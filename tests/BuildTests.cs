/*
 * Drives the build screen of Moon or Titan stage 1 with scripted clicks and drags. It checks the
 * BuildingHandler's anchors, joints, wheels and rockets, and the running cost in Game.Budget. The
 * two fixed anchors sit at screen points 524 338 and 755 338. A drag from one of them to an empty
 * point makes a new anchor named anchor2. Costs are checked against distances measured between
 * scene objects, so they hold whatever world scale the camera uses.
 */
using System.Linq;
using Assets.Scripts;
using UnityEngine;
using Xunit;
using static GameManager.PLanetType;

public class BuildTests : GameTest
{
    /// <summary>
    /// World distance between two named objects, used as the strut length in the cost formulas.
    /// </summary>
    private static float Distance(string a, string b)
    {
        return (GameObject.Find(a).transform.position - GameObject.Find(b).transform.position).magnitude;
    }

    [Fact]
    public void AStrutMakesANewAnchorAndAWheelGoesOnIt()
    {
        EnterMoon1();
        Run("drag 524 338 600 440");
        Assert.Equal(3, Handler.Anchors.Count);
        Assert.Single(Handler.AllJoints);
        Assert.Contains("strut (525 338) - (600 440)", Shown);
        Run("click 700 636", "click 600 440", "wait 120");
        Assert.True(Assert.Single(Handler.Wheels).GetComponent<Wheel>().IsMotored);
        // A steel strut costs 100 per unit of length and a motor wheel costs 200. For example, a
        // strut 1.5 long gives (int)(150 + 200) = 350.
        Assert.Equal((int)(Distance("fixed0", "anchor2") * 100 + 200), Game.Budget);
        Assert.Contains("Cost: " + Game.Budget, Shown);
        // Moon stages allow no rockets, so the rocket tool is not drawn.
        Assert.DoesNotContain("rocket_btn", Shown);
    }

    [Fact]
    public void ASelectedAnchorMovesWithItsStrutAndWheel()
    {
        EnterMoon1();
        Run("drag 524 338 600 440", "click 844 636", "click 600 440", "click 412 636", "click 600 440");
        Assert.Equal("anchor2", Handler.SelectedAnchor.name);
        Run("drag 600 440 650 460");
        Vector3 moved = Camera.main.ScreenToWorldPoint(new Vector3(650, 720 - 460, 0));
        Assert.Equal(moved.x, GameObject.Find("anchor2").transform.position.x, 3);
        Assert.Equal(moved.y, GameObject.Find("anchor2").transform.position.y, 3);
        // Moving the anchor also sets the DistanceJoint2D's distance to the new length, and the
        // wheel's StartX follows the anchor.
        Assert.Equal(Distance("fixed0", "anchor2"), ((DistanceJoint2D)Handler.AllJoints[0].joint).distance, 4);
        Assert.Equal(moved.x, Handler.Wheels[0].GetComponent<Wheel>().StartX, 3);
        // A plain wheel adds 60 instead of the motor wheel's 200.
        Assert.Equal((int)(Distance("fixed0", "anchor2") * 100 + 60), Game.Budget);
    }

    [Fact]
    public void AStrutDroppedOnAnAnchorJoinsItWithoutANewAnchor()
    {
        EnterMoon1();
        // The second drag starts at fixed1 and ends on anchor2, so it joins the existing anchor
        // instead of making a fourth.
        Run("drag 524 338 600 440", "drag 755 338 600 440");
        Assert.Equal(3, Handler.Anchors.Count);
        BaseJoint joint = Handler.AllJoints[1];
        Assert.Equal(("fixed1", "anchor2"), (joint.a.name, joint.b.name));
        Assert.Equal("anchor2", joint.joint.connectedBody.name);
        // fixed0 and anchor2 are already joined, so this drag adds neither an anchor nor a strut.
        Run("drag 600 440 524 338");
        Assert.Equal(3, Handler.Anchors.Count);
        Assert.Equal(2, Handler.AllJoints.Count);
    }

    [Fact]
    public void AWheelIsRefusedWhereItWouldOverlapAndNeedsAFreeAnchor()
    {
        EnterMoon1();
        Run("drag 524 338 561 362");
        Assert.Equal(3, Handler.Anchors.Count);
        // A motor wheel is refused on this anchor, which lies close to fixed0. A plain wheel then
        // fits there, and a second plain wheel on the same anchor is refused.
        Run("click 700 636", "click 561 362");
        Assert.Empty(Handler.Wheels);
        Run("click 844 636", "click 561 362", "click 561 362");
        Assert.False(Assert.Single(Handler.Wheels).GetComponent<Wheel>().IsMotored);
        // A motor wheel on fixed0 and a click on empty space are refused as well.
        Run("click 700 636", "click 524 338", "click 900 200");
        Assert.Single(Handler.Wheels);
    }

    [Fact]
    public void TitanTakesTwoRocketsAndRefusesAThird()
    {
        EnterStage(Titan, 1);
        // Three rocket placements are tried. Titan stage 1's limit of two stops the third, and the
        // remaining count shows zero.
        Run("drag 524 338 600 440", "click 916 636", "click 524 338", "click 755 338", "click 600 440");
        Assert.Equal(2, Handler.Rockets.Count);
        Assert.Contains("Textures/number_zero", Shown);
    }

    [Fact]
    public void UndoRemoveAndTrashTakePartsBack()
    {
        EnterMoon1();
        // 84 636 is undo. The first undo takes back the wheel, and the second takes back the strut
        // with its new anchor.
        Run("drag 524 338 600 440", "click 700 636", "click 600 440", "click 84 636");
        Assert.Empty(Handler.Wheels);
        Assert.Equal(3, Handler.Anchors.Count);
        Run("click 84 636");
        Assert.Equal(2, Handler.Anchors.Count);
        Assert.Empty(Handler.AllJoints);

        // 84 492 removes a part: first the wheel just placed, then, once anchor2 is selected, that
        // anchor with its strut.
        Run("click 412 636", "drag 524 338 600 440", "click 700 636", "click 600 440", "click 84 492");
        Assert.Empty(Handler.Wheels);
        Assert.Equal(3, Handler.Anchors.Count);
        Run("click 412 636", "click 600 440");
        Assert.Equal("anchor2", Handler.SelectedAnchor.name);
        Run("click 84 492");
        Assert.Equal(2, Handler.Anchors.Count);
        Assert.Empty(Handler.AllJoints);

        // 84 228 is trash. It leaves only the two fixed anchors, empties the undo list and sets
        // the cost back to 0.
        Run("drag 524 338 600 440", "drag 600 440 755 338", "click 700 636", "click 524 338", "click 84 228");
        Assert.Equal(new[] { "fixed0", "fixed1" }, Handler.Anchors.Select(a => a.name));
        Assert.Empty(Handler.AllJoints);
        Assert.Empty(Handler.Wheels);
        Assert.Empty(Handler.LastProcesses);
        Assert.Equal(0, Game.Budget);
    }

    [Fact]
    public void CostIsStrutLengthTimes100ForSteelAnd150ForSpringPlusWheelsAndRockets()
    {
        EnterStage(Titan, 1);
        // 484 636 switches to the spring material, so the second strut is priced at 150 per unit.
        Run("drag 524 338 600 440", "click 484 636", "drag 600 440 755 338");
        Run("click 628 636", "click 600 440", "click 772 636", "click 755 338", "click 916 636", "click 524 338");
        Assert.Equal((2, 1), (Handler.Wheels.Count, Handler.Rockets.Count));
        // Cost is steel length × 100, plus spring length × 150, plus 200 for the motor wheel, 60
        // for the plain wheel and 500 for the rocket. The total is compared after truncation to
        // int.
        float cost = Distance("fixed0", "anchor2") * 100 + Distance("anchor2", "fixed1") * 150 + 200 + 60 + 500;
        Assert.Equal((int)cost, Game.Budget);
    }
}
