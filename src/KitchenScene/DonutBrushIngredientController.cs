/*
 * Colors a donut as it is brushed with sugar, and adds a brush sound on top of the base UV lookup.
 */
using UnityEngine;

namespace KitchenScene
{
    /// <summary>
    /// 甜甜圈上糖后着色
    /// </summary>
    public class DonutBrushIngredientController : BrushIngredientController
    {
        public AudioSource brushSound;

        private Vector3 behindMousePosition = Vector3.zero;

        /// <summary>
        /// 检查是否击中目标
        /// </summary>
        protected override Vector2 GetUVCoordOnTargetMesh(Ray ray, float distance = 10)
        {
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, distance))
            {
                if (hit.transform == this.transform)
                {
                    // Plays only when the ray hits this object and the mouse has moved since the
                    // last hit on it, so a still pointer makes no sound. The base lookup runs
                    // either way.
                    if (behindMousePosition != Input.mousePosition && brushSound != null && !brushSound.isPlaying)
                    {
                        brushSound.Play();
                    }

                    behindMousePosition = Input.mousePosition;
                }
            }

            return base.GetUVCoordOnTargetMesh(ray, distance);
        }
    }
}
