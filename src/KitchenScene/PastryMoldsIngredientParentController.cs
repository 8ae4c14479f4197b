using System.Collections;
using UnityEngine;

namespace KitchenScene
{
    /// <summary>
    /// Pours the dragged ingredient into the pastry mold gun, fills it over the drop duration, then
    /// moves the container away.
    /// </summary>
    public class PastryMoldsIngredientParentController : IngredientController
    {
        // Collision controller of pastry mold gun
        public PastryMoldGunController pastryMoldsGunScript;
        // Container animator
        public Animator containerAnimator;
        // Ingredient material
        private Material ingredientMaterial;

        // Called when the script instance is loaded
        protected void Awake()
        {
            // Call parent method
            base.Awake();
            // Get ingredient material
            ingredientMaterial = containerAnimator.transform.Find("wan004").GetComponent<SkinnedMeshRenderer>().materials[1];
        }

        // Called when the kitchen ingredient is dropped into the target collider
        protected override IEnumerator OnDroppedToTargetCollider()
        {
            // Reset the target collider for delay dropping, in case the collider is reused before cream is dropping
            targetCollider = null;
            // Animate ingredient to move to drop location
            gameObject.AddComponent<LDFW.Tweener.LDFWTweenPosition>().InitAutoDestroyComponent(
                transform.localPosition, droppingLocation, 0.2f, 0f, true, true);
            // Play dropping sound effect
            SoundManager.Instance.PlaySound("04009", 0.8f);
            // Wait for drop timer
            yield return new WaitForSeconds(0.2f);
            // Play the container pickup animation
            containerAnimator.SetTrigger("Pickup");
            // Wait for drop timer
            yield return new WaitForSeconds(0.5f);
            // Create a new game object for cream visualization
            var creamAsset = new GameObject().transform;
            // Check dessert type
            if (GlobalGameState.currentDessertType == DessertType.Cookie)
            {
                // Destroy the placeholder
                Object.Destroy(creamAsset.gameObject);
                // Add falling cream asset to mold gun
                creamAsset = CommonFunctions.InstantiateResourceAtDefaultPosition("KitchenScene/PastryMoldsStep/倒入曲奇");
                // The pour effect is parented to the named container bone so it follows the pickup
                // animation, and the local offsets below are relative to that bone.
                creamAsset.SetParent(GameObject.Find("DJ_wan004_03").transform);
                creamAsset.localPosition = new Vector3(0.0087f, 0.0061f, 0.0023f);
                creamAsset.localEulerAngles = new Vector3(24.72f, 89.575f, -98.431f);
                // The negative uniform scale mirrors the pour effect on all three axes relative to
                // the bone.
                creamAsset.localScale = new Vector3(-0.1618f, -0.1618f, -0.1618f);
            }
            else
            {
                // Destroy the placeholder
                Object.Destroy(creamAsset.gameObject);
                // Add falling cream asset to mold gun
                creamAsset = CommonFunctions.InstantiateResourceAtDefaultPosition("KitchenScene/PastryMoldsStep/倒入奶油");
                // Same placement as the cookie branch; only the loaded resource differs by dessert
                // type.
                creamAsset.SetParent(GameObject.Find("DJ_wan004_03").transform);
                creamAsset.localPosition = new Vector3(0.0087f, 0.0061f, 0.0023f);
                creamAsset.localEulerAngles = new Vector3(24.72f, 89.575f, -98.431f);
                creamAsset.localScale = new Vector3(-0.1618f, -0.1618f, -0.1618f);
            }
            // Wait for animation
            yield return new WaitForSeconds(0.7f);
            // Iterate dropping duration
            for (float timer = 0; timer < ingredientDropDuration; timer += Time.deltaTime)
            {
                // Set mold level
                pastryMoldsGunScript.SetLiquidIngredientLevel(timer / ingredientDropDuration);
                // Wait for next round
                yield return null;
            }
            // Destroy falling cream asset from mold gun
            Object.Destroy(creamAsset.gameObject);
            // Set liquid level to the max
            pastryMoldsGunScript.SetLiquidIngredientLevel(1);
            // Move ingredient and container out of view
            MoveIngredientOutOfView(new Vector3(0, 0.5f, 0), 0.5f);
            // Wait for animation
            yield return new WaitForSeconds(0.5f);
        }

        // Set ingredient color
        public void SetIngredientColor(Color color)
        {
            // Debug
            DebugLogger.Log("Setting ingredient color: " + color);
            // Set color
            ingredientMaterial.SetColor("_Color", color);
            // Both color properties are set so every color slot the material reads shows the same
            // ingredient color.
            ingredientMaterial.SetColor("_Color1", color);
        }
    }
}
