using LDFW.Tweener;
using UnityEngine;

namespace GardenScene
{
    /// <summary>
    /// The dandelion seed a guest rides through the air. It stays on the guest while it floats and
    /// drifts up and away once the guest lands.
    /// </summary>
    public class DandelionController : MonoBehaviour
    {
        private const float FloatAwayHeight = 3f;
        private const float FloatAwayDuration = 2f;

        public void FloatWithCharacter()
        {
            gameObject.SetActive(true);
        }

        public void FloatAway()
        {
            gameObject.AddComponent<LDFWTweenWorldPosition>().InitAutoDestroyComponent(transform.position, transform.position + Vector3.up * FloatAwayHeight, FloatAwayDuration);
            Destroy(gameObject, FloatAwayDuration);
        }
    }
}
