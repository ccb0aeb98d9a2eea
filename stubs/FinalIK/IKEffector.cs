// Stands in for Final IK's RootMotion.FinalIK.IKEffector: an effector's bone, target, weight and offset
// as stored values; nothing is solved.
using System;
using UnityEngine;

namespace RootMotion.FinalIK
{
    [Serializable]
    public class IKEffector
    {
        public Transform bone;
        public Transform target;
        public float positionWeight;
        public Vector3 positionOffset;
    }
}
