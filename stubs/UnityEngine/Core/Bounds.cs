// Stand-in for the Unity engine: Bounds (an axis-aligned box; UniRx compares them).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Bounds
    {
        public Vector3 center, extents;
    }
}
