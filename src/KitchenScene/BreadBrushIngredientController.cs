/*
 * Plays a looping brush sound while the cursor moves across this brush's own collider, then hands
 * the ray to the base UV lookup unchanged.
 */
using UnityEngine;
using BakingCommon;

namespace KitchenScene
{
    /// <summary>
    /// 面包店里面面包上涂鸡蛋的刷子
    /// </summary>
    public class BreadBrushIngredientController : BrushIngredientController
    {
        private AudioSource brushSound;

        /// <summary>
        /// Holds the mouse position from the last hit on this object, so a cursor resting in place
        /// does not restart the sound.
        /// </summary>
        private Vector3 behindMousePosition = Vector3.zero;

        protected override Vector2 GetUVCoordOnTargetMesh(Ray ray, float distance = 10)
        {
            RaycastHit hitInfo;

            // A ray that hits nothing leaves the sound as it is. Only a hit on another object
            // stops it.
            if (Physics.Raycast(ray, out hitInfo, distance))
            {
                if (hitInfo.transform == transform)
                {
                    if (behindMousePosition != Input.mousePosition)
                    {
                        if (brushSound != null)
                        {
                            if (!brushSound.isPlaying)
                            {
                                brushSound.Play();
                            }
                        }
                        else
                        {
                            // The AudioSource is created on the first moving hit and reused after
                            // that.
                            brushSound = gameObject.AddComponent<AudioSource>();
                            brushSound.clip = SoundManager.Instance.LoadSound("05017_1");
                            brushSound.Play();
                        }
                    }
                    behindMousePosition = Input.mousePosition;
                }
                else
                {
                    if (brushSound != null)
                    {
                        brushSound.Stop();
                    }
                }
            }
            return base.GetUVCoordOnTargetMesh(ray, distance);
        }
    }
}
