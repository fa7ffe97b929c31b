// Stand-in for the 2D water plugin: a pool whose surface (its object's y position) fills and drains, and a ripple source.
using UnityEngine;

namespace Water2DTool
{
    public class WaterPool : MonoBehaviour
    {
        bool filling, draining;
        float fillRate, drainRate, maxHeight, minHeight;

        void Awake()
        {
            maxHeight = minHeight = transform.position.y;
        }

        // While filling the surface rises to the max height at the fill rate; while draining it
        // falls to the min height at the drain rate (units per second).
        void Update()
        {
            Vector3 pos = transform.position;
            if (filling && pos.y < maxHeight) pos.y = Mathf.Min(maxHeight, pos.y + fillRate * Time.deltaTime);
            if (draining && pos.y > minHeight) pos.y = Mathf.Max(minHeight, pos.y - drainRate * Time.deltaTime);
            transform.position = pos;
        }

        public void ActivateFill(bool active) { filling = active; }
        public void ActivateDrain(bool active) { draining = active; }
        public void SetFillRate(float rate) { fillRate = rate; }
        public void SetDrainRate(float rate) { drainRate = rate; }
        public void SetMaxHeight(float height) { maxHeight = height; }
        public void SetMinHeight(float height) { minHeight = height; }

        public bool IsFull()
        {
            return transform.position.y >= maxHeight;
        }

        public bool IsUnder(float height)
        {
            return transform.position.y <= height;
        }
    }

    public class RippleSource : MonoBehaviour
    {
        public float strength;
    }
}
