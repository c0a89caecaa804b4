// Stand-in for the A* Pathfinding Project's AIPath and AIDestinationSetter: no path search; while the AIPath is
// enabled and a target is set, the agent walks straight at it and turns its up toward where it goes.
using UnityEngine;

namespace Pathfinding
{
    public class AIDestinationSetter : MonoBehaviour
    {
        public Transform target;
    }

    public class AIPath : MonoBehaviour
    {
        public float maxSpeed = 3f;

        void FixedUpdate()
        {
            var setter = GetComponent<AIDestinationSetter>();
            if (setter == null || setter.target == null) return;
            Vector2 way = setter.target.position - transform.position;
            float step = System.Math.Min(maxSpeed * Time.deltaTime, way.magnitude);
            if (step < 1e-4f) return;
            transform.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(way.y, way.x) * Mathf.Rad2Deg - 90);
            transform.position += (Vector3)(way.normalized * step);
        }
    }
}
