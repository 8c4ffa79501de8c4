/*
 * Turns pointer input on the build screen into edits of the handler's construction: struts with
 * new anchors, wheels, rollers, rockets, and anchor drags. DoAction receives the pointer flags. A
 * press creates shadow objects with no collider, which then follow the drag. A release runs
 * FinishAllShadowModels, which commits each shadow, merges a shadow anchor into an anchor it lands
 * on, or discards it when blocked. All shared state lives on the BuildingHandler: Anchors, Wheels,
 * Rockets, AllJoints, SelectedAnchor, Action and JMaterial. LoadStage rebuilds a saved design
 * through the same methods and overwrites Action and JMaterial while doing so.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Scripts
{
    public class AnchorBuilder
    {
        private BuildingHandler Handler;

        /// <summary>
        /// Where the current press started. On release it separates a tap from a drag, and it is
        /// reset after every release.
        /// </summary>
        private Vector2 pressingPosition;

        private const float MAX_JOINT_LENGTH = 6f;
        /// <summary>
        /// Frequency given to spring struts.
        /// </summary>
        private const float SPRING_FORCE = 4f;

        public AnchorBuilder(BuildingHandler handler)
        {
            this.Handler = handler;
        }

        /// <summary>
        /// Returns a Process for the last object or joint committed on release, or null. A Move
        /// action always returns null. justPressed is checked first, so the frame a press starts
        /// does not also move an anchor, unless an anchor is already selected in Anchor mode.
        /// </summary>
        public Process DoAction(Vector2 position, bool isPressing, bool justPressed, bool released)
        {
            Process process = null;

            if (justPressed)
                pressingPosition = position;

            switch (Handler.Action)
            {
                case ActionType.Anchor:
                    // A new strut starts only when nothing is selected; with a selection, the
                    // press drags the selected anchor instead.
                    if (justPressed && Handler.SelectedAnchor == null)
                    {
                        TryAddAnchor(position);
                    }
                    else if (isPressing)
                    {
                        if (Handler.SelectedAnchor != null)
                            MoveAnchor(Handler.SelectedAnchor, position);
                    }
                    else if (released)
                    {
                        process = FinishAllShadowModels();

                        if (process == null)
                        {
                            // Releasing on the already-selected anchor within 0.1 units of the
                            // press point deselects it. Any other release selects whatever anchor
                            // is under the pointer, which may be none.
                            var newSelected = GetAnchor(position.x, position.y);
                            if (Handler.SelectedAnchor != newSelected || (position - pressingPosition).magnitude > 0.1f)
                                Handler.SelectedAnchor = newSelected;
                            else
                                Handler.SelectedAnchor = null;
                        }
                        else
                        {
                            // A shadow was committed, so the selection is cleared and the build
                            // sound plays.
                            Handler.SelectedAnchor = null;
                            Handler.GetComponent<AudioSource>().PlayOneShot(Handler.BuildSound);
                        }
                    }
                    break;

                case ActionType.Wheel:
                case ActionType.Roll:
                case ActionType.Rocket:
                    // Each press tries to hang a shadow wheel, roller or rocket on the anchor
                    // under the pointer. That anchor becomes the selection, and dragging it moves
                    // the attached object along.
                    if (justPressed)
                    {
                        TryAddObject(position);
                    }
                    else if (isPressing)
                    {
                        if (Handler.SelectedAnchor != null)
                            MoveAnchor(Handler.SelectedAnchor, position);
                    }
                    else if (released)
                    {
                        process = FinishAllShadowModels();
                        if (process != null)
                            Handler.GetComponent<AudioSource>().PlayOneShot(Handler.TapSound);
                    }
                    break;
                case ActionType.Move:
                    if (isPressing)
                    {
                        // Move picks the nearest anchor again on every pressed call, so the drag
                        // acts on whichever anchor is under the pointer.
                        Handler.SelectedAnchor = GetAnchor(position.x, position.y);
                        if (Handler.SelectedAnchor != null)
                            MoveAnchor(Handler.SelectedAnchor, position);
                    }
                    else if (released)
                    {
                        // The result is discarded, which is why Move never returns a Process.
                        FinishAllShadowModels();
                    }
                    break;
            }

            if (released)
                pressingPosition = new Vector2();

            return process;
        }

        /// <summary>
        /// Nearest anchor whose distance to (x, y) is below its own radius plus the anchor-action
        /// radius, or null if none qualifies. Because the comparison is strict, the first of two
        /// equally near anchors wins.
        /// </summary>
        private GameObject GetAnchor(float x, float y)
        {
            GameObject res = null;
            float minDist = float.PositiveInfinity;

            foreach (GameObject anchor in Handler.Anchors)
            {
                Vector3 pos = anchor.transform.localToWorldMatrix * anchor.transform.position;
                float currentDist = Mathf.Sqrt(Mathf.Pow(x - anchor.transform.position.x, 2) + Mathf.Pow(y - anchor.transform.position.y, 2));
                if (currentDist < Handler.GetRadiusOfAnchor(anchor) + Utils.GetRadiusOfAction(ActionType.Anchor) && currentDist < minDist)
                {
                    res = anchor;
                    minDist = currentDist;
                }
            }

            return res;
        }

        /// <summary>
        /// If an anchor is under the pointer, creates a shadow anchor at the pointer joined to it
        /// by a strut. The shadow becomes the selection, so the following drag moves the new end.
        /// With no anchor there, the selection becomes null.
        /// </summary>
        private void TryAddAnchor(Vector2 position)
        {
            Handler.SelectedAnchor = GetAnchor(position.x, position.y);

            if (Handler.SelectedAnchor != null)
            {
                string name = GetAnchorName();
                GameObject anchor = Anchor.CreateAnchor(position.x, position.y, name, true);
                ConnectAnchors(Handler.SelectedAnchor, anchor);
                Handler.SelectedAnchor = anchor;
                Handler.Anchors.Add(anchor);
            }
        }

        /// <summary>
        /// Counts up from the current anchor count until no scene object has that name. For
        /// example, with 5 anchors and anchor5 taken, it returns anchor6.
        /// </summary>
        private string GetAnchorName()
        {
            string name;
            int i = Handler.Anchors.Count;

            do
            {
                name = "anchor" + i;
                i++;
            } while (GameObject.Find(name) != null);

            return name;
        }

        /// <summary>
        /// Selects the anchor under position and hangs a wheel, roller or rocket on it. Returns
        /// null if there is no anchor, the anchor already carries a wheel or rocket, or the rocket
        /// limit is reached.
        /// </summary>
        private GameObject TryAddObject(Vector2 position, bool createShadowModel = true)
        {
            Handler.SelectedAnchor = GetAnchor(position.x, position.y);

            if (Handler.SelectedAnchor != null)
            {
                foreach (GameObject wheel in Handler.Wheels)
                {
                    if (wheel.GetComponent<HingeJoint2D>().connectedBody.gameObject == Handler.SelectedAnchor)
                        return null;
                }
                
                foreach (GameObject rocket in Handler.Rockets)
                {
                    if (rocket.GetComponent<HingeJoint2D>().connectedBody.gameObject == Handler.SelectedAnchor)
                        return null;
                }

                switch (Handler.Action)
                {
                    case ActionType.Wheel:
                    case ActionType.Roll:
                        // Wheel means motored and Roll means unmotored, matching how LoadStage
                        // maps WheelData.IsMotored back to an action.
                        GameObject wheel = Wheel.CreateWheel(Handler.SelectedAnchor, Handler.Action == ActionType.Wheel, createShadowModel);
                        Handler.Wheels.Add(wheel);
                        return wheel;

                    case ActionType.Rocket:
                        // The rocket count is capped per planet and stage by GameManager.
                        if (Handler.Rockets.Count < GameManager.Instance.GetRocketLimit(GameManager.Instance.Planet, GameManager.Instance.Stage))
                        {
                            GameObject rocket = Rocket.CreateRocket(Handler.SelectedAnchor, createShadowModel);
                            Handler.Rockets.Add(rocket);
                            return rocket;
                        }

                        break;
                }
            }

            return null;
        }

        /// <summary>
        /// Settles every shadow anchor, wheel and rocket. Commits cover a new anchor, a strut
        /// merged into an existing anchor, a wheel or a rocket. Returns a Process for the last
        /// commit, or null if nothing was committed.
        /// </summary>
        private Process FinishAllShadowModels()
        {
            Process process = null;

            for (int i = 0; i < Handler.Anchors.Count; i++)
            {
                GameObject anchor = Handler.Anchors[i];
                if (anchor.GetComponent<Anchor>().IsShadow)
                {
                    // A shadow anchor that touches no collider becomes a real anchor. If it
                    // touches one or more anchors, it merges into the nearest of them. If it only
                    // touches other things, it is deleted.
                    List<GameObject> colliders = Handler.CheckHitTest(anchor.transform.position.x, anchor.transform.position.y, Handler.GetRadiusOfAnchor(anchor), true, true, false);
                    IEnumerable<GameObject> anchors = colliders.Where(o => o.GetComponent<Anchor>() != null);

                    if (anchors.Count() > 0 || colliders.Count == 0)
                    {
                        GameObject connectedAnchor = anchors.Count() > 0 ? anchors.OrderBy(a => (a.transform.position - anchor.transform.position).magnitude).FirstOrDefault() : null;

                        if (connectedAnchor != null)
                        {                            
                            process = TryConnectToAnchor(anchor, connectedAnchor);
                        }
                        else
                        {
                            anchor.GetComponent<Anchor>().CreateCollider();
                            process = new Process { AddedObject = anchor };
                        }
                    }
                    else
                    {
                        Handler.DeleteAnchor(anchor);
                        // Steps back so the entry now at this index is not skipped.
                        i--;
                    }
                }
            }            

            for(int i = 0; i < Handler.Wheels.Count; i++)
            {
                GameObject wheel = Handler.Wheels[i];
                if(wheel.GetComponent<Wheel>().IsShadow)
                {
                    // A shadow wheel is kept only if nothing overlaps a circle of half its
                    // rendered width around it.
                    if(Handler.CheckHitTest(wheel.transform.position.x, wheel.transform.position.y, wheel.GetComponent<Renderer>().bounds.size.x / 2, false, true).Count == 0)
                    {
                        wheel.GetComponent<Wheel>().CreateCollider();
                        process = new Process { AddedObject = wheel };
                    }
                    else
                    {
                        Handler.Wheels.Remove(wheel);
                        MonoBehaviour.Destroy(wheel);
                        // Remove shifted the next wheel into index i, so i steps back to visit it.
                        i--;
                    }
                }
            }
            
            for(int i = 0; i < Handler.Rockets.Count; i++)
            {
                GameObject rocket = Handler.Rockets[i];
                if(rocket.GetComponent<Rocket>().IsShadow)
                {
                    // Same test for rockets, using half the width of the rocket's sprite renderer.
                    if(Handler.CheckHitTest(rocket.transform.position.x, rocket.transform.position.y, rocket.GetComponent<Rocket>().Sprite.GetComponent<Renderer>().bounds.size.x / 2, false, true).Count == 0)
                    {
                        rocket.GetComponent<Rocket>().CreateCollider();
                        process = new Process { AddedObject = rocket };
                    }
                    else
                    {
                        Handler.Rockets.Remove(rocket);
                        MonoBehaviour.Destroy(rocket);
                        i--;
                    }
                }
            }            

            return process;
        }

        /// <summary>
        /// Merges selected into connectedAnchor. Each joint whose b end is selected is either moved
        /// to connectedAnchor or deleted, then selected is removed from the anchor list and
        /// destroyed, and the selection is cleared. Exceptions are logged and swallowed, and the
        /// method returns whatever Process had been built.
        /// </summary>
        public Process TryConnectToAnchor(GameObject selected, GameObject connectedAnchor)
        {
            Process process = null;

            try
            {
                List<BaseJoint> joints = Handler.AllJoints.Where(j => j.b == selected).ToList();

                foreach (BaseJoint j in joints)
                {
                    // A joint that would link the target to itself, duplicate an existing link or
                    // join two fixed anchors (as ConnectAnchors refuses) is dropped rather than
                    // redirected.
                    if (j.a == connectedAnchor || !CheckDoubleJoints(j.a, connectedAnchor) || (j.a.GetComponent<Anchor>().IsFixed && connectedAnchor.GetComponent<Anchor>().IsFixed))
                    {
                        Handler.AllJoints.Remove(j);
                        MonoBehaviour.Destroy(j.joint);
                    }
                    else
                    {
                        // The joint component stays on the a end; only its connected body changes
                        // to the target anchor's rigidbody.
                        j.b = connectedAnchor;
                        j.joint.connectedBody = connectedAnchor.GetComponent<Rigidbody2D>();
                        j.ResetDist();

                        process = new Process { AddedJoint = j };
                    }

                    Handler.Anchors.Remove(selected);
                    MonoBehaviour.Destroy(selected);

                    Handler.SelectedAnchor = null;
                }
            }
            catch (Exception ex)
            {
                Debug.Log(ex.ToString());
            }

            return process;
        }

        /// <summary>
        /// Moves a non-fixed anchor only if the spot is a free area, nothing overlaps there
        /// (shadows skip this test), and the step is shorter than 1.5 units. A longer jump in one
        /// call is ignored. After a move, the start point, strut lengths, attached wheel or rocket,
        /// and selection mark are all brought up to date.
        /// </summary>
        private void MoveAnchor(GameObject obj, Vector2 position)
        {
            if (obj != null && !obj.GetComponent<Anchor>().IsFixed)
            {
                if (Handler.IsFreeArea(position.x, position.y))
                {
                    if (obj.GetComponent<Anchor>().IsShadow || Handler.CheckHitTest(position.x, position.y, Handler.GetRadiusOfAnchor(obj), false, true).Count == 0)
                    {
                        Anchor anchor = obj.GetComponent<Anchor>();
                        if (Mathf.Sqrt(Mathf.Pow(position.x - obj.transform.position.x, 2) + Mathf.Pow(position.y - obj.transform.position.y, 2)) < 1.5f)
                        {
                            obj.transform.position = new Vector3(position.x, position.y, obj.transform.position.z);
                            anchor.startX = position.x;
                            anchor.startY = position.y;

                            UpdateJoints(obj);                            
                            UpdateObjectStartPositions(obj);

                            Handler.UpdateSelectionMark(false, Handler.Action == ActionType.Anchor);
                        }
                    }
                }
            }
        }

        private void ConnectAnchors(GameObject a, GameObject b)
        {
            // Refuses self-links, struts between two fixed anchors, and duplicates. The joint
            // component is added to a with b as its connected body, and its rest length is the
            // current distance between them, so the new strut starts unstressed.
            if (a != b)
            {
                if (!a.GetComponent<Anchor>().IsFixed || !b.GetComponent<Anchor>().IsFixed)
                {
                    if (CheckDoubleJoints(a, b))
                    {
                        float dist = (a.transform.position - b.transform.position).magnitude;
                        Joint2D joint = null;

                        switch (Handler.JMaterial)
                        {
                            case JointMaterial.Steel:
                                DistanceJoint2D jointSteel = a.AddComponent<DistanceJoint2D>();
                                jointSteel.connectedBody = b.GetComponent<Rigidbody2D>();
                                jointSteel.distance = dist;
                                joint = jointSteel;
                                break;

                            case JointMaterial.Spring:
                                SpringJoint2D jointSpring = a.AddComponent<SpringJoint2D>();
                                jointSpring.connectedBody = b.GetComponent<Rigidbody2D>();
                                jointSpring.distance = dist;
                                jointSpring.frequency = SPRING_FORCE;
                                joint = jointSpring;
                                break;
                        }

                        BaseJoint j = new BaseJoint();
                        j.a = a;
                        j.b = b;
                        // The BaseJoint records the material that was active when the strut was
                        // built, so LoadStage-style rebuilds and later lookups know its type.
                        j.JMaterial = Handler.JMaterial;
                        j.joint = joint;                        
                        Handler.AllJoints.Add(j);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds a saved design in a set order. Anchors come first so joints can find them by
        /// name, then joints with each one's saved material, then wheels and rockets, which are
        /// committed at once rather than left as shadows. Handler.JMaterial and Action keep the
        /// values of the last item loaded.
        /// </summary>
        public void LoadStage(List<AnchorData> anchorDatas, List<WheelData> wheelDatas, List<JointData> jointDatas, List<RocketData> rocketDatas)
        {
            // Existing anchors are included so saved joints can refer to them. ToDictionary throws
            // if two existing anchors share a name, and a loaded anchor with a matching name
            // replaces that entry.
            Dictionary<string, GameObject> anchorDict = Handler.Anchors.ToDictionary(a => a.name);

            foreach (AnchorData data in anchorDatas)
            {
                anchorDict[data.Name] = Anchor.CreateAnchor(data.X, data.Y, data.Name, false);
                Handler.Anchors.Add(anchorDict[data.Name]);
            }

            foreach (JointData data in jointDatas)
            {
                Handler.JMaterial = (JointMaterial)data.MaterialType;
                // The indexer throws KeyNotFoundException if a joint names an anchor that is not
                // in the dictionary.
                GameObject A = anchorDict[data.AId];
                GameObject B = anchorDict[data.BId];

                ConnectAnchors(A, B);
            }

            foreach (WheelData data in wheelDatas)
            {
                Handler.Action = data.IsMotored ? ActionType.Wheel : ActionType.Roll;
                // Each wheel attaches to the nearest anchor within reach of its saved point, not
                // necessarily the exact anchor it was saved on.
                TryAddObject(new Vector2(data.X, data.Y), false);
            }

            foreach (RocketData data in rocketDatas)
            {
                Handler.Action = ActionType.Rocket;
                GameObject rocket = TryAddObject(new Vector2(data.X, data.Y), false);
                // Null when the anchor is occupied or the rocket limit is reached, in which case
                // the saved angle is skipped.
                if (rocket != null)
                    rocket.GetComponent<Rocket>().StartRotation = data.StartAngle;
            }
        }


        /// <summary>
        /// True when no joint links a and b in either direction.
        /// </summary>
        private bool CheckDoubleJoints(GameObject a, GameObject b)
        {
            foreach (BaseJoint j in Handler.AllJoints)
            {
                if ((j.a == a && j.b == b) || (j.b == a && j.a == b))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// After a drag, sets the rest length of every strut touching anchor to its new length, so
        /// the edited shape is the structure's unstressed state.
        /// </summary>
        private void UpdateJoints(GameObject anchor)
        {
            foreach (BaseJoint j in Handler.AllJoints)
            {
                if (j.a == anchor || j.b == anchor)
                {
                    float dist = (j.a.transform.position - j.b.transform.position).magnitude;
                    if (j.joint is SpringJoint2D)
                        (j.joint as SpringJoint2D).distance = dist;
                    else if (j.joint is DistanceJoint2D)
                        (j.joint as DistanceJoint2D).distance = dist;
                }
            }
        }

        private void UpdateObjectStartPositions(GameObject anchor)
        {
            // UPDATE WHEELS START POSITION TOO

            GameObject wheel = Handler.Wheels.Where(w => w.GetComponent<HingeJoint2D>().connectedBody.gameObject == anchor).FirstOrDefault();
            if (wheel != null)
            {
                wheel.GetComponent<Wheel>().StartX = anchor.transform.position.x;
                wheel.GetComponent<Wheel>().StartY = anchor.transform.position.y;
                // Both the rigidbody and the transform are set, so physics and rendering agree on
                // the new spot at once.
                wheel.GetComponent<Rigidbody2D>().position = new Vector2(anchor.transform.position.x, anchor.transform.position.y);
                wheel.transform.position = anchor.transform.position;

            }

            GameObject rocket = Handler.Rockets.Where(w => w.GetComponent<HingeJoint2D>().connectedBody.gameObject == anchor).FirstOrDefault();
            if (rocket != null)
            {
                // Update Transform too
                rocket.GetComponent<Rocket>().StartX = anchor.transform.position.x;
                rocket.GetComponent<Rocket>().StartY = anchor.transform.position.y;
                rocket.GetComponent<Rigidbody2D>().position = new Vector2(anchor.transform.position.x, anchor.transform.position.y);
                // Same as for the wheel: the rocket's rigidbody and transform are moved together
                // onto the anchor.
                rocket.transform.position = anchor.transform.position;
            }
        }
    }
}
