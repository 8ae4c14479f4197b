using System.Collections.Generic;
using BakingCommon;
using LDFW.Math;
using UnityEngine;

namespace GardenScene
{
    /// <summary>
    /// Builds the walk of a guest put down on the floor or the ground: from where it lands, or from
    /// the garden's starting position, to the chair it was given.
    /// </summary>
    public class GardenSceneFloorPathController : Singleton<GardenSceneFloorPathController>
    {
        /// <summary>
        /// Where a guest put down away from the floor starts its walk.
        /// </summary>
        public Transform startingPosition;

        /// <summary>
        /// Path from hitPoint (or from startingPosition when useStartingPosition is false) to the
        /// chair the chair-set controller gives now. Key frames are spread by distance and
        /// totalDistance is the path's length.
        /// </summary>
        public LDFWPath GeneratePath(Vector3 hitPoint, bool useStartingPosition)
        {
            List<Vector3> points = new List<Vector3>();
            points.Add(useStartingPosition ? hitPoint : startingPosition.position);
            points.Add(Singleton<ReferencePositionParentController>.Instance.chairTransformList[Singleton<CharacterChairSetController>.Instance.GetCurrentChairIndex()].transform.position);

            float totalDistance = 0;
            for (int i = 1; i < points.Count; i++)
            {
                totalDistance += (points[i] - points[i - 1]).magnitude;
            }

            LDFWPath path = new LDFWPath();
            path.AddKeyFrame(points[0], 0);
            float currentDistance = 0;
            for (int i = 1; i < points.Count; i++)
            {
                currentDistance += (points[i] - points[i - 1]).magnitude;
                path.AddKeyFrame(points[i], currentDistance / totalDistance);
            }
            path.totalDistance = totalDistance;
            return path;
        }
    }
}
