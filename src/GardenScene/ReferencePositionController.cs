/*
 * Drives an ornament slot: an optional "IndicationSprite" child that flashes through a ping-pong
 * alpha tween, a shader highlight on the ornament's materials, and replacement of the ornament
 * model. Awake must run before the other methods, because it creates the tweener and caches the
 * materials. It also needs changeOrnamentEffect (or a "SwitchOrnamentEffect" child) and
 * ornamentModel with a MeshRenderer. The highlight sets "_RimIntensity" and oscillates "_Cutoff"
 * from a coroutine. StopIndication restores the rim to 0 and the cutoff to 1. InstantiateOrnament
 * refreshes the cached material array, so later highlighting acts on the new model.
 */
using System.Collections;
using LDFW.Tweener;
using UnityEngine;

namespace GardenScene
{
    public class ReferencePositionController : MonoBehaviour
    {
        public OrnamentType ornamentType;
        public Transform indicationSprite;
        public bool isIndicationSpriteFlashing;
        public Transform ornamentModel;
        public Transform changeOrnamentEffect;
        protected LDFWTweenColor indicationSpriteColorTweener;
        protected IEnumerator indicationIEnumerator;
        protected Material[] ornamentMaterialList;

        protected void Awake()
        {
            // Looked up by name, so a serialized reference is always overwritten; when the child
            // is missing, every sprite method becomes a no-op.
            indicationSprite = base.transform.Find("IndicationSprite");
            if (indicationSprite != null)
            {
                indicationSpriteColorTweener = indicationSprite.gameObject.AddComponent<LDFWTweenColor>();
                indicationSpriteColorTweener.Init(Vector3.one, Vector3.zero * 255f, 1f, 0f, interrupted: false);
                // With PingPong style the alpha runs from 255 down to 0 and back, giving the
                // flash.
                indicationSpriteColorTweener.style = LDFWTweenBase.TweenerStyle.PingPong;
                indicationSpriteColorTweener.alphaFromValue = 255f;
                indicationSpriteColorTweener.alphaToValue = 0f;
            }
            HideIndication();
            if (changeOrnamentEffect == null)
            {
                changeOrnamentEffect = base.transform.Find("SwitchOrnamentEffect");
            }
            changeOrnamentEffect.gameObject.SetActive(value: false);
            // Renderer.materials returns this renderer's own material instances, so the shader
            // changes below affect only this ornament.
            ornamentMaterialList = ornamentModel.GetComponent<MeshRenderer>().materials;
        }

        public void StartIndicationFlash()
        {
            if (indicationSprite != null)
            {
                isIndicationSpriteFlashing = true;
                DisplayIndication();
                indicationSpriteColorTweener.SetToBeginning();
                indicationSpriteColorTweener.Play();
            }
        }

        public void PauseIndicationFlash()
        {
            if (indicationSprite != null)
            {
                indicationSpriteColorTweener.PauseTweener();
            }
        }

        public void DisplayIndication()
        {
            if (indicationSprite != null)
            {
                indicationSpriteColorTweener.SetToBeginning();
                // Fully opaque white; HideIndication below sets the same colour with alpha 0.
                indicationSprite.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
            }
        }

        public void HideIndication()
        {
            if (indicationSprite != null)
            {
                indicationSpriteColorTweener.SetToEndding();
                indicationSprite.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0f);
            }
        }

        public void StartIndication()
        {
            // Stops any running coroutine first, so repeated calls never stack two loops writing
            // _Cutoff.
            StopIndication();
            Material[] array = ornamentMaterialList;
            foreach (Material material in array)
            {
                material.SetFloat("_RimIntensity", 0.18f);
            }
            // The enumerator is kept so StopIndication can stop this exact coroutine.
            StartCoroutine(indicationIEnumerator = IndicationCoroutine());
        }

        private IEnumerator IndicationCoroutine()
        {
            float progress = 0f;
            float duration = 1f;
            while (true)
            {
                Material[] array = ornamentMaterialList;
                for (int i = 0; i < array.Length; i++)
                {
                    // The cutoff swings between 0.2 and 0.9 around 0.55, with a period of
                    // 2*duration seconds (2s here). For example, at progress = PI/10 the sine
                    // argument is 0, giving 0.55. The array is re-read every frame, so a model
                    // swapped mid-loop is picked up.
                    array[i].SetFloat("_Cutoff", Mathf.Sin((progress - Mathf.PI / 10f) * Mathf.PI / duration) * 0.35f + 0.55f);
                }
                yield return null;
                progress += Time.deltaTime;
            }
        }

        public void StopIndication()
        {
            if (indicationIEnumerator != null)
            {
                StopCoroutine(indicationIEnumerator);
            }
            Material[] array = ornamentMaterialList;
            foreach (Material material in array)
            {
                material.SetFloat("_RimIntensity", 0f);
            }
            // A cutoff of 1 is the resting value the highlight returns to.
            SetIndicationProgress(1f);
        }

        private void SetIndicationProgress(float progress)
        {
            progress = Mathf.Clamp(progress, 0f, 1f);
            Material[] array = ornamentMaterialList;
            foreach (Material material in array)
            {
                material.SetFloat("_Cutoff", progress);
            }
        }

        public virtual void InstantiateOrnament(GameObject go, int ornamentID)
        {
            if (ornamentModel != null)
            {
                Object.Destroy(ornamentModel.gameObject);
                // The switch effect plays only when an existing model is replaced, not on the
                // first placement.
                changeOrnamentEffect.gameObject.SetActive(value: true);
                changeOrnamentEffect.GetComponent<ParticleSystem>().Play();
            }
            ornamentModel = Object.Instantiate(go).transform;
            ornamentModel.name = ornamentType.ToString();
            ornamentModel.parent = base.transform;
            ornamentModel.localPosition = Vector3.zero;
            ornamentModel.localScale = Vector3.one;
            ornamentModel.localEulerAngles = Vector3.zero;
            ornamentMaterialList = ornamentModel.GetComponent<MeshRenderer>().materials;
            // Applied after the scale reset above, so TeaCup ornaments with ID 1 or 2 keep a 1.2
            // vertical stretch.
            if (ornamentType == OrnamentType.TeaCup && (ornamentID == 2 || ornamentID == 1))
            {
                ornamentModel.localScale = new Vector3(1f, 1.2f, 1f);
            }
        }
    }
}
