/*
 * Marks an ornament with its type and index, and switches its materials between the look used
 * while dragging and the look used in the ornament panel. When dropped, it asks the reference
 * position singleton to raycast the pointer and, on a hit, places a copy of itself at each current
 * reference position. Only a MeshRenderer on the same GameObject is collected, not renderers on
 * children.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GardenScene
{
    public class OrnamentController : MonoBehaviour
    {

        public OrnamentType ornamentType;
        public int ornamentIndexID;

        /// <summary>
        /// Holds at most the renderer on this GameObject, gathered in Awake; it may be empty.
        /// </summary>
        private List<MeshRenderer> ornamentMeshList;

        private void Awake()
        {
            ornamentMeshList = new List<MeshRenderer>();
            if (this.GetComponent<MeshRenderer>() != null)
            {
                ornamentMeshList.Add(this.GetComponent<MeshRenderer>());
            }
        }

        /// <summary>
        /// Returns true only when the raycast hits. Every transform in the current list then
        /// instantiates this GameObject with the ornament's index.
        /// </summary>
        public bool OnOrnamentDroppedToScene(Vector3 targetOriginalPosition, UnityEngine.EventSystems.PointerEventData eventData)
        {
            RaycastHit hit;
            if (BakingCommon.Singleton<ReferencePositionParentController>.Instance.CheckForPointerRaycastOrnamentCollider(eventData.position, out hit))
            {
                foreach (var referencePositionController in BakingCommon.Singleton<ReferencePositionParentController>.Instance.currentTransformList)
                {
                    referencePositionController.InstantiateOrnament(gameObject, ornamentIndexID);
                }
                return true;
            }
            return false;
        }

        public void OnOrnamentStartDragging()
        {
            foreach (var mesh in ornamentMeshList)
            {
                if (mesh != null)
                {
                    // The renderer's materials property returns per-renderer material instances,
                    // so these shader changes affect only this object.
                    foreach (var mat in mesh.materials)
                    {
                        // The drag look uses a rim shader with rim intensity 0 and cutoff 1.
                        mat.shader = Shader.Find("Talmenix/Unlit/Rim Transparent");
                        mat.SetColor("_RimColor", Color.white);
                        mat.SetFloat("_RimIntensity", 0f);
                        mat.SetFloat("_Cutoff", 1f);
                    }
                }
            }
        }

        public void OnOrnamentBackToOrnamentPanel()
        {
            foreach (var mesh in ornamentMeshList)
            {
                if (mesh != null)
                {
                    foreach (var mat in mesh.materials)
                    {
                        mat.shader = Shader.Find("LDFW/StencilTexture");
                        // The stencil reference is one less than the global stencil mask value, so
                        // the panel masking applies.
                        mat.SetInt("_Stencil", GlobalGameState.stencilMaskValue - 1);
                    }
                }
            }
        }


    }
}
