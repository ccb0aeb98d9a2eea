// Stands in for Final IK's RootMotion.BipedReferences (the animation library's map of a biped's bones):
// the bone fields the game reads.
using System;
using UnityEngine;

namespace RootMotion
{
    [Serializable]
    public class BipedReferences
    {
        public Transform pelvis;
        public Transform leftThigh;
        public Transform leftCalf;
        public Transform rightThigh;
        public Transform rightCalf;
        public Transform leftUpperArm;
        public Transform leftForearm;
        public Transform rightUpperArm;
        public Transform rightForearm;
        public Transform[] spine = new Transform[0];
        public Transform head;
    }
}
