/*
 * Builds a descending path for the sky ball toward one of four chairs. GeneratePath picks where on
 * the chosen chair's waypoint list to join, appends the waypoints from there to the end, and turns
 * the positions into keyframes timed by the fraction of total length covered. Start must run
 * before GeneratePath, because only Start assembles the list of paths.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GardenScene
{
    public class GardenSceneSkyPathController : BakingCommon.Singleton<GardenSceneSkyPathController>
    {

        public List<Transform> chairPath0;
        public List<Transform> chairPath1;
        public List<Transform> chairPath2;
        public List<Transform> chairPath3;

        public int currentTargetChairIndex;

        /// <summary>
        /// Index 0 to 3 maps to chairPath0 to chairPath3 in that order, so targetChairIndex must be
        /// in that range; the list is null until Start runs.
        /// </summary>
        private List<List<Transform>> chairPath;

        void Start()
        {
            chairPath = new List<List<Transform>>();
            chairPath.Add(chairPath0);
            chairPath.Add(chairPath1);
            chairPath.Add(chairPath2);
            chairPath.Add(chairPath3);
        }

        /// <summary>
        /// 生成路径
        /// </summary>
        /// <param name="startPosition">天空球起始位置</param>
        /// <param name="targetChairIndex">目标座椅index</param>
        /// <returns></returns>
        public LDFW.Math.LDFWPath GeneratePath(Vector3 startPosition, int targetChairIndex)
        {
            currentTargetChairIndex = targetChairIndex;
            List<Vector3> tempPath = new List<Vector3>();
            tempPath.Add(startPosition);

            // The join point is the first waypoint, in list order, that lies lower than the start
            // position; waypoints before it are skipped.
            int tempClosestIndex = GetClosestPointIndex(startPosition, chairPath[currentTargetChairIndex]);

            for (int i = tempClosestIndex; i < chairPath[currentTargetChairIndex].Count; i++)
            {
                tempPath.Add(chairPath[currentTargetChairIndex][i].position);
            }
            // Keyframe times below are the distance travelled so far divided by this total, so the
            // ball moves at an even speed along the polyline.
            float tempLinearDistance = GetLinearDistanceSum(tempPath);
            float currentPathDistance = 0;
            LDFW.Math.LDFWPath finalPath = new LDFW.Math.LDFWPath();
            finalPath.AddKeyFrame(tempPath[0], 0);
            for (int i = 1; i < tempPath.Count; i++)
            {
                currentPathDistance += (tempPath[i] - tempPath[i - 1]).magnitude;
                // Example: start (0,10,0) with waypoints (0,6,0) and (0,0,0) gives segments 4 and
                // 6 and a total of 10, so the keyframe times are 0, 0.4 and 1.
                finalPath.AddKeyFrame(tempPath[i], currentPathDistance / tempLinearDistance);
            }

            finalPath.totalDistance = tempLinearDistance;
            return finalPath;
        }

        /// <summary>
        /// Returns the index of the first transform whose y is strictly below pos.y. If none is
        /// lower, it returns the last index, so the generated path still ends at the final
        /// waypoint.
        /// </summary>
        public int GetClosestPointIndex(Vector3 pos, List<Transform> transList)
        {
            int resultIndex = -1;
            for (int i = 0; i < transList.Count; i++)
            {
                if (pos.y > transList[i].position.y)
                {
                    resultIndex = i;
                    break;
                }
            }
            DebugLogger.Log("GetClosestPointIndex: " + resultIndex);
            if (resultIndex == -1)
            {
                return transList.Count - 1;
            }
            else
            {
                return resultIndex;
            }
        }

        /// <summary>
        /// 计算直线距离
        /// </summary>
        /// <returns></returns>
        private float GetLinearDistanceSum(List<Vector3> points)
        {
            // Sums the lengths of consecutive segments, so points must be in travel order.
            float tempSum = 0;
            for (int i = 1; i < points.Count; i++)
            {
                tempSum += (points[i] - points[i - 1]).magnitude;
            }
            return tempSum;
        }

    }
}
