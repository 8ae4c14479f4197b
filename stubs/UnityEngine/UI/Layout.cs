// Stand-in for Unity's LayoutElement (UnityEngine.UI): the layout sizes set on it are kept (-1 means unset); no layout is computed.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class LayoutElement : UIBehaviour
    {
        public float preferredWidth = -1f;
        public float preferredHeight = -1f;
    }
}
