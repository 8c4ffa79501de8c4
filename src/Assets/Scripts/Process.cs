using UnityEngine;

namespace Assets.Scripts
{
    /// <summary>
    /// One undo entry: the object and/or the joint that a build action added.
    /// </summary>
    public class Process
    {
        public GameObject AddedObject;
        public BaseJoint AddedJoint;
    }
}
