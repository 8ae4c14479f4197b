/*
 * Builds a seven-point Bezier curve at startup and marks its shape with 31 empty child objects
 * placed along it at evenly spaced curve parameters.
 */
using UnityEngine;
using LDFW.Math;

public class BezierDemo : MonoBehaviour
{
    BezierCurve curve;
    public AnimationCurve curve2;

    void Start()
    {
        curve = new BezierCurve();
        curve.AddPoint(new Vector3(0, 0, 0));
        curve.AddPoint(new Vector3(1, 1, 1));
        curve.AddPoint(new Vector3(5, 1, 1));
        curve.AddPoint(new Vector3(3, 5, 1));
        curve.AddPoint(new Vector3(-1.8f, 5, 1));
        curve.AddPoint(new Vector3(-5.3f, 3.3f, 1));
        curve.AddPoint(new Vector3(-6.8f, 0.24f, 1));
        curve.GenerateCache(1);
        // i runs from 0 to 30 inclusive, so i / 30 gives 0, 1/30, up to exactly 1, covering both
        // curve ends.
        for (float i = 0; i <= 30; i++) 
        {
            GameObject go = new GameObject();
            go.transform.SetParent(this.transform);
            go.transform.position = curve.Evaluate(i / 30f).Value;
            go.name = "temp" + i;
        }
    }
}
