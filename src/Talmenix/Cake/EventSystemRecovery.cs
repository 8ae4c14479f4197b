/*
 * Keeps this object alive across scene loads. Whenever the application regains focus or resumes
 * from pause, it sends a pointer-up event to every IPointerUpHandler component on every active
 * object, so those handlers see the pointer as released.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Talmenix.Cake
{
    public class EventSystemRecovery : MonoBehaviour
    {
        void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        void OnApplicationFocus(bool hasFocus)
        {
            if (hasFocus) UpdateInputModule();
        }

        void OnApplicationPause(bool pause)
        {
            if (!pause) UpdateInputModule();
        }

        void UpdateInputModule()
        {
            GameObject[] objs = GameObject.FindObjectsOfType<GameObject>();
            foreach (var obj in objs)
            {
                var pointerUpHandlers = obj.GetComponents<IPointerUpHandler>();
                if (pointerUpHandlers.Length > 0)
                    Debug.Log(obj.name);
                foreach (var pes in pointerUpHandlers)
                {
                    // Each call gets a new PointerEventData bound to the current EventSystem, with
                    // default position and button values.
                    pes.OnPointerUp(new PointerEventData(EventSystem.current));
                }
            }
        }
    }
}
