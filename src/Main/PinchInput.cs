/*
 * Raises InvokePinch on each frame in which exactly two touches change their separation, passing
 * the previous distance minus the current one. For example, fingers 200 pixels apart last frame
 * and 150 now give 50, so the value is positive when the fingers move together.
 */
using UnityEngine;
using mg.Event;

namespace Main
{
    public class PinchInput : MonoBehaviour
    {
        public event EventHandler<float> InvokePinch = a => { };

        public void Update()
        {
            if (Input.touchCount != 2)
            {
                return;
            }

            var t0 = Input.GetTouch(0);
            var t1 = Input.GetTouch(1);

            var t0previous = t0.position - t0.deltaPosition;
            var t1previous = t1.position - t1.deltaPosition;

            var touchDistancePrevious = (t0previous - t1previous).magnitude;
            var touchDistanceCurrent = (t0.position - t1.position).magnitude;

            var distance = touchDistancePrevious - touchDistanceCurrent;

            // Frames with no change in distance raise no event.
            if (distance == 0.0f)
            {
                return;
            }

            InvokePinch(distance);
        }
    }
}
