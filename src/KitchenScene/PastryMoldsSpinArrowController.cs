using UnityEngine;
using UnityEngine.EventSystems;

namespace KitchenScene
{
    /// <summary>
    /// Turns a drag that starts on the arrow into a spin of the pastry mold holder once the pointer
    /// has moved far enough.
    /// </summary>
    public class PastryMoldsSpinArrowController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
    {
        // Pastry parent controller
        public PastryMoldsStepController pastryMoldsStepController;

        // check if finger is down
        private bool isPointerDown = false;

        // Initial position of pointer
        private Vector2 initialPosition;

        // Target slide distance of pointer
        private float targetSlideDistance;

        // Called when pointer is down
        public void OnPointerDown(PointerEventData eventData)
        {
            // Only the first press of a gesture records the start point and threshold, so a second
            // touch does not reset them.
            if (isPointerDown == false)
            {
                // The threshold is taken from the current screen height, so 1080 pixels gives 108
                // pixels and the swipe stays proportional on any resolution.
                isPointerDown = true;
                // Debug
                DebugLogger.Log("SpinArrow pointer down");
                // Set the target slide distance to 10% of the screen
                targetSlideDistance = 0.1f * Screen.height;
                // Store the initial position
                initialPosition = eventData.position;
            }
        }

        // Called when pointer is up
        public void OnPointerUp(PointerEventData eventData)
        {
            // Releasing ends the gesture, and later drag events are ignored until a new press.
            if (isPointerDown == true)
            {
                // The start point moves to where each spin fired, so one slide past the
                // threshold spins once.
                isPointerDown = false;
            }
        }

        // Called when pointer drags
        public void OnDrag(PointerEventData eventData)
        {
            // If the arrow is pressed, moved forward at a threshold and the controller is available
            if (isPointerDown == true && pastryMoldsStepController != null)
            {
                // Calculate the slide distance from the initial position to the current position
                Vector2 slideDistance = initialPosition - eventData.position;
                // Check the slide distance is valid
                if (slideDistance.magnitude > targetSlideDistance)
                {
                    // Spin pastry mold; the next spin needs a new full slide from here
                    initialPosition = eventData.position;
                    pastryMoldsStepController.SpinPastryParent();
                    // Play sliding sound effect
                    SoundManager.Instance.PlaySound("03012", 0f);
                }
            }
        }

        // Show or hide the arrow
        public void SwitchArrow(bool state)
        {
            // Set mesh renderer and collider
            transform.GetComponent<MeshRenderer>().enabled = state;
            // Disabling the collider as well as the renderer stops a hidden arrow from receiving
            // pointer events.
            transform.GetComponent<Collider>().enabled = state;
        }
    }
}
