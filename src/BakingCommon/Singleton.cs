using UnityEngine;

namespace BakingCommon
{
    /// <summary>
    /// One component instance per type, registered by its own Awake. Instance stays null until then
    /// and again after that instance is destroyed; nothing is created on demand.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        protected static T _instance;

        public static T Instance
        {
            get { return _instance; }
        }

        protected virtual void Awake()
        {
            _instance = this as T;
        }

        protected virtual void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }
        }
    }
}
