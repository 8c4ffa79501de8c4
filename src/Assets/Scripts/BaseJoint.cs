using UnityEngine;

namespace Assets.Scripts
{
    /// <summary>
    /// A strut between anchors a and b. The joint component lives on a and is connected to b.
    /// </summary>
    public class BaseJoint
    {
        public GameObject a;
        public GameObject b;
        public Joint2D joint;
        public JointMaterial JMaterial;

        /// <summary>
        /// Rest length times 100 for steel and times 150 for spring.
        /// </summary>
        public float Cost
        {
            get
            {
                float dist = 0f;
                if (joint is SpringJoint2D)
                    dist = (joint as SpringJoint2D).distance;
                else if (joint is DistanceJoint2D)
                    dist = (joint as DistanceJoint2D).distance;

                return dist * (JMaterial == JointMaterial.Spring ? 150 : 100);
            }
        }

        /// <summary>
        /// Sets the rest length to the current separation of a and b, so the strut is unstressed.
        /// </summary>
        public void ResetDist()
        {
            float dist = (a.transform.position - b.transform.position).magnitude;
            if (joint is SpringJoint2D)
                (joint as SpringJoint2D).distance = dist;
            else if (joint is DistanceJoint2D)
                (joint as DistanceJoint2D).distance = dist;
        }
    }
}
