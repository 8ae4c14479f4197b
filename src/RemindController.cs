/*
 * Shows a reminder image and hides it while the left button is held. The image returns after three
 * idle seconds, and the object deactivates once the image has been hidden twice.
 */
using UnityEngine;

public class RemindController : MonoBehaviour
{
    private float waitTime = 3;
    private float remindTime = 0;
    private int times = 0;

	void Start ()
    {
        transform.GetComponent<UnityEngine.UI.Image>().enabled = true;
	}

	void Update ()
    {
        if (Input.GetMouseButton(0))
        {
            if (transform.GetComponent<UnityEngine.UI.Image>().enabled)
            {
                transform.GetComponent<UnityEngine.UI.Image>().enabled = false;
                // Counts only the change from visible to hidden, not every frame the button is
                // held.
                times += 1;
            }
            remindTime = 0;
        }
        if (remindTime >= waitTime)
        {
            if (!transform.GetComponent<UnityEngine.UI.Image>().enabled)
            {
                transform.GetComponent<UnityEngine.UI.Image>().enabled = true;
            }
        }
        else if (remindTime < waitTime)
        {
            remindTime += Time.deltaTime;
        }

        if (times >= 2)
        {
            transform.gameObject.SetActive(false);
        }
    }
}
