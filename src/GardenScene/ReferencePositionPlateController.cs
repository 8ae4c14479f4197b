/*
 * A plate spot that shows one child shadow matching the ornament placed on it. Shadows are looked
 * up by name, Shadow0, Shadow1 and so on, among direct children until a name is missing. The
 * shadow whose number equals the index is turned on and the others off, and Awake shows shadow 0.
 */
using BakingCommon;
using UnityEngine;

namespace GardenScene
{
    public class ReferencePositionPlateController : ReferencePositionController
    {
        [SerializeField]
        public Transform[] dessertPositionReference;

        protected void Awake()
        {
            base.Awake();
            SwitchShadow(0);
        }

        public override void InstantiateOrnament(GameObject go, int ornamentID)
        {
            base.InstantiateOrnament(go, ornamentID);
            DebugLogger.Log("InstantiateOrnament: "+ornamentID);
            SwitchShadow(ornamentID);
        }

        void SwitchShadow(int index)
        {
            Transform shadow = null;
            int i = 0;
            while (true)
            {
                shadow = this.transform.Find("Shadow" + i);
                // A gap in the numbering ends the scan, so any shadows after the gap are left as
                // they are. An index with no matching shadow hides all the ones found.
                if (shadow == null)
                {
                    break;
                }
                if (i == index)
                {
                    shadow.gameObject.SetActive(true);
                }
                else
                {
                    shadow.gameObject.SetActive(false);
                }
                ++i;
            }
        }
    }
}
