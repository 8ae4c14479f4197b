// Stand-in for the LDFW path (LDFW.Math): key frames of positions at times 0..1, evaluated by linear interpolation.
using System.Collections.Generic;
using UnityEngine;

namespace LDFW.Math
{
    public class LDFWPath
    {
        readonly List<Vector3> positions = new List<Vector3>();
        readonly List<float> times = new List<float>();
        // Length of the polyline through the key frames; callers may set their own.
        public float totalDistance;

        public void AddKeyFrame(Vector3 position, float time)
        {
            int i = times.Count;
            while (i > 0 && times[i - 1] > time)
            {
                i--;
            }
            positions.Insert(i, position);
            times.Insert(i, time);
            totalDistance = 0f;
            for (int k = 1; k < positions.Count; k++)
            {
                totalDistance += (positions[k] - positions[k - 1]).magnitude;
            }
        }

        public Vector3 Evaluate(float time)
        {
            if (positions.Count == 0)
            {
                return Vector3.zero;
            }
            if (time <= times[0])
            {
                return positions[0];
            }
            for (int i = 1; i < times.Count; i++)
            {
                if (time <= times[i])
                {
                    float span = times[i] - times[i - 1];
                    float f = span > 0f ? (time - times[i - 1]) / span : 1f;
                    return positions[i - 1] + (positions[i] - positions[i - 1]) * f;
                }
            }
            return positions[positions.Count - 1];
        }
    }
}
