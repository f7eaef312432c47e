/*
 * Estimates a 2D rate of change by finite differences: reset stores a first sample with zero
 * output, and each set divides the change since the previous sample by the time elapsed since
 * then.
 */
using UnityEngine;

namespace Filtres
{
    public class Derivee : TimeDependant
    {
        private Vector2 s = new Vector2();
        private Vector2 mem = new Vector2();

        public Vector2 input { get { return mem; } }
        public Vector2 output { get { return s; } }

        public void reset(Vector2 e0)
        {
            s = Vector2.zero;
            mem = e0;
            this.time = CurrentTime;
        }

        public void set(Vector2 e)
        {
            float t1 = CurrentTime;
            float dt = t1 - this.time;
            // Samples taken at the same or an earlier time are ignored, which avoids dividing by
            // zero.
            if (dt <= 0)
                return;

            s = (e - mem) / dt;
            mem = e;

            this.time = t1;
        }
    }
}
