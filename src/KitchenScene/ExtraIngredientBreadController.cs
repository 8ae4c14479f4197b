/*
 * Scatters randomly chosen ingredient prefabs over each child piece of this bread and animates
 * each one dropping onto the surface. RandomDrop starts a coroutine that walks the children
 * counted in Awake, one child per frame. For each child it casts four downward rays at random
 * points over that child's collider. Each ray that hits spawns a prefab under that piece and
 * tweens it down to the hit point along a dip-and-settle curve.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace KitchenScene
{
    public class ExtraIngredientBreadController : MonoBehaviour
    {
        public Transform[] extraIngredientList;
        /// <summary>
        /// Counted once in Awake; the spawned ingredients are parented to the pieces, not to this
        /// object, so they never enter this count.
        /// </summary>
        int breadPieceCount;

        void Awake()
        {
            this.breadPieceCount = this.transform.childCount;
        }

        public void RandomDrop()
        {
            StartCoroutine(RandomDropCoroutine());
        }

        IEnumerator RandomDropCoroutine()
        {
            for (int i = 0; i < breadPieceCount; i++)
            {
                MeshCollider mc = this.transform.GetChild(i).GetComponent<MeshCollider>();
                this.GenerateExtraIngredient(mc, 4);
                // Handles one bread piece per frame.
                yield return null;
            }
        }

        void GenerateExtraIngredient(MeshCollider meshCollier, int ingredientCount)
        {
            Vector3 extends = meshCollier.bounds.extents;
            Vector3 center = meshCollier.bounds.center;

            for (int i = 0; i < ingredientCount; i++)
            {
                // The x and z offsets fall within the middle half of the bounds, e.g. extents.x
                // 0.2 gives an offset in [-0.1, 0.1]. The origin sits 2 * extents.y above the
                // center, which is one extent above the top of the bounds.
                Vector3 origin = center + new Vector3(Random.Range(-extends.x * 0.5f, extends.x * 0.5f), extends.y * 2, Random.Range(-extends.z * 0.5f, extends.z * 0.5f));
                Ray ray = new Ray(origin, Vector3.down);
                RaycastHit hitInfo;
                // Length 3 * extents.y reaches from the origin down to one extent below the
                // center, so it spans the whole bounds. A ray that misses the mesh spawns nothing,
                // so a piece can get fewer than four ingredients.
                if (meshCollier.Raycast(ray, out hitInfo, extends.y * 3))
                {
                    // Spawned well away at y 100, then reparented and moved to the ray origin
                    // below.
                    Transform target = Object.Instantiate<GameObject>(this.extraIngredientList[Random.Range(0, this.extraIngredientList.Length)].gameObject, new Vector3(0, 100, 0), Quaternion.identity).transform;
                    target.SetParent(meshCollier.transform);
                    target.localEulerAngles = new Vector3(90, 0, Random.Range(0, 360));
                    target.localScale = Vector3.one * 0.3f;
                    target.position = origin;

                    // Tweens over 0.8 s to 0.005 below the hit point, so the ingredient ends
                    // slightly sunk into the bread.
                    var component = target.gameObject.AddComponent<LDFW.Tweener.LDFWTweenWorldPosition>().InitAutoDestroyComponent(target.position, hitInfo.point + new Vector3(0, -0.005f, 0), 0.8f, 0, true, true) as LDFW.Tweener.LDFWTweenWorldPosition;
                    component.animationYCurve = new AnimationCurve(new[]
                        {
                            new Keyframe(0, 0),
                            new Keyframe(0.7f, 1f, 1f, -1f),
                            new Keyframe(0.85f, 0.6f, 0f, 0f),
                            new Keyframe(1, 1)
                        });
                }
            }
        }

    }
}
