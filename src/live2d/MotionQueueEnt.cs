/*
 * Holds the playback state of one queued motion: the motion, its start, fade-in and end times in
 * milliseconds, a finished flag and a serial number.
 */
namespace live2d {
    public class MotionQueueEnt {
        internal bool available = true;

        internal AMotion motion = null;

        internal long startTimeMSec = -1L;

        internal long fadeInStartTimeMSec = -1L;

        internal long endTimeMSec = -1L;

        internal bool finished;

        internal static int static_motionQueueEntNo;

        internal int motionQueueEntNo;

        internal MotionQueueEnt() {
            // Each instance takes the next value of a shared static counter, so numbers follow
            // construction order.
            motionQueueEntNo = static_motionQueueEntNo++;
        }

        internal bool isFinished() {
            return finished;
        }

        /// <summary>
        /// Moves the end time to now plus fadeOutMsec only if no end is set yet or the new end is
        /// earlier; e.g. end 5000, now 3000, fade 1000 gives 4000.
        /// </summary>
        internal void startFadeout(long fadeOutMsec) {
            long low = UtSystem.getUserTimeMSec() + fadeOutMsec;
            if (endTimeMSec < 0L || low < endTimeMSec) {
                endTimeMSec = low;
            }
        }

        internal int getMotionQueueNo_test() {
            return motionQueueEntNo;
        }
    }
}
