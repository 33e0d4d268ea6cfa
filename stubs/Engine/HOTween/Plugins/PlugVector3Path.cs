// Stand-in for HOTween (Holoville.HOTween.Plugins.PlugVector3Path), written from the project's callers.
using UnityEngine;

namespace Holoville.HOTween.Plugins
{
    // A path for a Vector3 property: from the property's value when the tween starts through each
    // point in turn, on a smooth curve through the points (PathType.Curved), each stretch between
    // two points taking an equal share of the time, shaped by the plugin's ease.
    public class PlugVector3Path
    {
        internal readonly Vector3[] points;
        internal readonly EaseType easeType;

        public PlugVector3Path(Vector3[] p_path, EaseType p_easeType, PathType p_pathType)
        {
            points = p_path ?? new Vector3[0];
            easeType = p_easeType;
        }

        // The point at share t (0..1) of a path that starts at start.
        internal Vector3 Evaluate(Vector3 start, float t)
        {
            int count = points.Length + 1;
            if (count == 1)
            {
                return start;
            }
            if (t <= 0f)
            {
                return start;
            }
            if (t >= 1f)
            {
                return points[points.Length - 1];
            }
            float scaled = t * (count - 1);
            int segment = (int)scaled;
            if (segment >= count - 1)
            {
                segment = count - 2;
            }
            float u = scaled - segment;
            Vector3 p1 = Point(start, segment);
            Vector3 p2 = Point(start, segment + 1);
            Vector3 p0 = segment > 0 ? Point(start, segment - 1) : p1;
            Vector3 p3 = segment + 2 < count ? Point(start, segment + 2) : p2;
            // Catmull-Rom through p1 and p2
            float u2 = u * u;
            float u3 = u2 * u;
            return 0.5f * ((2f * p1) + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * u2 + (3f * p1 - p0 - 3f * p2 + p3) * u3);
        }

        private Vector3 Point(Vector3 start, int index)
        {
            return index == 0 ? start : points[index - 1];
        }
    }
}
