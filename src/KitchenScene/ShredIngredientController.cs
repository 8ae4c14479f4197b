/*
 * Moves the attached object between two world points along its own local x axis as a normalised
 * vertical drag arrives, and flags a full stroke once the drag has gone up past one mark and then
 * down past another.
 */
using UnityEngine;

namespace KitchenScene
{
    public class ShredIngredientController : MonoBehaviour
    {
        public bool isTopReached = false;
        public bool isBottomReached;

        private Vector3 shredderStartPosition = new Vector3(0.027f, 0.059f, 0.037f);
        private Vector3 shredderEndPosition = new Vector3(-0.008f, 0.020f, -0.012f);

        private GameObject emptyGO;

        public void Reset()
        {
            if(emptyGO == null)
            {
                emptyGO = new GameObject();
            }

            emptyGO.transform.parent = transform;
            emptyGO.transform.localScale = Vector3.zero;
            emptyGO.transform.localEulerAngles = Vector3.zero;
            emptyGO.transform.localPosition = new Vector3(0.1f, 0f, 0f);
            // Both end points are captured in world space from the object's pose at the time Reset
            // runs, 0.1 local units either side of its origin. Later movement does not update
            // them.
            shredderStartPosition = emptyGO.transform.position;

            emptyGO.transform.localPosition = new Vector3(-0.1f, 0f, 0f);
            shredderEndPosition = emptyGO.transform.position;

            isTopReached = false;
            isBottomReached = false;
        }

        public void UpdateShredderPosition(float positionPercentage)
        {
            positionPercentage *= 4;

            // Scaling by 4, clamping to ±0.5 and adding 0.5 maps a drag of ±0.125 screen heights
            // onto 0..1 between end and start. For example, 0.0625 gives 0.25+0.5 = 0.75.
            transform.position = shredderEndPosition + (shredderStartPosition - shredderEndPosition) * (Mathf.Clamp(positionPercentage, -0.5f, 0.5f) + 0.5f);
            
            // After scaling, 0.2 corresponds to a drag of 0.05 screen heights, and the bottom mark
            // of -0.4 corresponds to -0.1.
            if(positionPercentage >= 0.2f)
            {
                isTopReached = true;
            }

            // The bottom mark counts only after the top mark, and reaching it clears the top flag,
            // so the next stroke must reach the top again. isBottomReached stays set until Reset.
            if (positionPercentage <= -0.4f && isTopReached == true)
            {
                isBottomReached = true;
                isTopReached = false;
            }
        }
    }
}
