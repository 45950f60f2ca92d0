/*
 * Destroys every child's GameObject; Unity defers Destroy to the end of the frame, so the children
 * are still present during the current frame.
 */
using UnityEngine;

namespace fentedor.Util
{
    public class TransformUtil
    {
        public static void DestroyChildren(Transform transform)
        {
            foreach (Transform child in transform)
            {
                Object.Destroy(child.gameObject);
            }
        }
    }
}
