/*
 * Draws a fan of lineCount coloured lines each time the object renders, from its local origin out
 * to a circle of the given radius, using immediate-mode GL and one material that every instance
 * shares.
 */
using UnityEngine;

public class BrushModelDrawline : MonoBehaviour
{
    public int lineCount;

    public float radius;

    private static Material lineMaterial;

    public BrushModelDrawline()
    {
        // Defaults to 100 spokes on a circle of radius 3 in local units.
        this.lineCount = 0x64;
        this.radius = 3f;
    }

    private void Awake()
    {
        BrushModelDrawline.CreateLineMaterial();
    }

    private static void CreateLineMaterial()
    {
        // The static material is built once and then reused; a destroyed Unity object also tests
        // false here, so it would be rebuilt.
        if (!BrushModelDrawline.lineMaterial)
        {
            Shader shader = Shader.Find("Hidden/Internal-Colored");
            BrushModelDrawline.lineMaterial = new Material(shader);
            BrushModelDrawline.lineMaterial.hideFlags = HideFlags.HideAndDontSave;
            // Sets the blend factors for the alpha in the vertex colours and turns culling and
            // depth writing off for the lines.
            BrushModelDrawline.lineMaterial.SetInt("_SrcBlend", 5);
            BrushModelDrawline.lineMaterial.SetInt("_DstBlend", 10);
            BrushModelDrawline.lineMaterial.SetInt("_Cull", 0);
            BrushModelDrawline.lineMaterial.SetInt("_ZWrite", 0);
        }
    }

    public void OnRenderObject()
    {
        BrushModelDrawline.CreateLineMaterial();
        BrushModelDrawline.lineMaterial.SetPass(0);

        GL.PushMatrix();
        // The vertices below are in local space, so this matrix makes the fan follow the object's
        // position, rotation and scale.
        GL.MultMatrix(base.transform.localToWorldMatrix);
        GL.Begin(1);
        for (int i = 0; i < this.lineCount; i++)
        {
            // num runs from 0 up to but not including 1; e.g. with 100 lines, i = 25 gives num
            // 0.25, angle π/2, a spoke along local +y coloured (0.25, 0.75, 0).
            float num = (float)i / (float)this.lineCount;
            float num2 = num * 3.14159274f * 2f;
            GL.Color(new Color(num, 1f - num, 0f, 0.8f));
            GL.Vertex3(0f, 0f, 0f);
            GL.Vertex3(Mathf.Cos(num2) * this.radius, Mathf.Sin(num2) * this.radius, 0f);
        }
        GL.End();
        GL.PopMatrix();
    }

    private void OnPostRender()
    {
        Debug.Log("OnPostRender");
        GL.PushMatrix();
        GL.PopMatrix();
    }
}
