/*
 * Turns the ordered pathObject transforms into an LDFWPath. Each position is keyed by its
 * cumulative straight-line distance from the first point divided by the total length, so the keys
 * rise from 0 at the first transform to 1 at the last.
 */
using System.Collections.Generic;
using UnityEngine;
using BakingCommon;
using LDFW.Math;

public class WelcomeScenePathController : Singleton<WelcomeScenePathController>
{
    public List<Transform> pathObject;

    public LDFWPath GemeratePath()
    {
        LDFWPath path = new LDFWPath();
        path.AddKeyFrame(pathObject[0].position, 0);
        float currentDistance = 0;
        // For example, points 3 apart and then 1 apart give a total of 4, so the keys are 0, 0.75
        // and 1.
        float totalDistance = CalculateTotalDistance();
        for (int i = 1; i < pathObject.Count; i++)
        {
            currentDistance += (pathObject[i].position - pathObject[i - 1].position).magnitude;
            path.AddKeyFrame(pathObject[i].position, currentDistance / totalDistance);
        }
        return path;
    }
    
    public float CalculateTotalDistance()
    {
        float currentDistance = 0;
        for (int i = 1; i < pathObject.Count; i++)
        {
            currentDistance += (pathObject[i].position - pathObject[i - 1].position).magnitude;
        }
        return currentDistance;
    }
}
