/*
 * Drives the egg yolk ingredient once it is dropped on its target. The egg moves to the drop point
 * and its yolk holder tilts to pour. The yolk is then moved under the target's ingredient parent
 * and left to fall under physics. Finally the egg flags the ingredient as added, moves out of view
 * and destroys itself.
 */
using System.Collections;
using UnityEngine;

namespace KitchenScene
{
    using LDFW.Tweener;
    public class EggYolkIngredientController : IngredientController
    {
        public Transform yolkHolder;
        private Transform eggYolk;

        protected void Awake()
        {
            base.Awake();

            yolkHolder = this.transform.Find("EggYolkHolder");
            // The holder starts at zero rotation so it matches the from value of the pour tween in
            // OnDroppedToTargetCollider.
            yolkHolder.localEulerAngles = Vector3.zero;

            eggYolk = yolkHolder.Find("EggYolk");
            var rigidbody = eggYolk.GetComponent<Rigidbody>();
            if (rigidbody == null)
            {
                rigidbody = eggYolk.gameObject.AddComponent<Rigidbody>();
            }
            // The yolk stays kinematic so it rides inside the shell while dragged, until it is
            // released after the pour.
            rigidbody.isKinematic = true;
            // Reset applies the same resting tilt, so a reused egg starts from the same pose.
            this.transform.localEulerAngles = new Vector3(-73f, -3f, 156f);

            this.dropSound = "04005";
        }

        public override void Reset(Collider target, Vector3 dropPoint, Vector3 draggingRotation, Transform ingredientParent)
        {
            base.Reset(target, dropPoint, draggingRotation, ingredientParent);
            this.transform.localEulerAngles = new Vector3(-73f, -3f, 156f);
        }

        protected override IEnumerator OnDroppedToTargetCollider()
        {
            this.gameObject.AddComponent<LDFWTweenWorldPosition>().InitAutoDestroyComponent(this.transform.position, this.droppingLocation, 0.5f, 0f, true);
            // The move takes 0.5 s, so this wait leaves 0.1 s after arrival before the pour
            // begins.
            yield return new WaitForSeconds(0.6f);
            this.yolkHolder.gameObject.AddComponent<LDFWTweenRotation>().Init(Vector3.zero, new Vector3(0f,-160f,0f), 0.5f, 0f, true);
            this.PlayDropSound();
            yield return new WaitForSeconds(0.5f);

            // The yolk must be reparented before the Destroy below, because destroying this
            // GameObject would also destroy any children it still has.
            this.eggYolk.parent = this.targetIngredientParent;
            this.eggYolk.GetComponent<Rigidbody>().isKinematic = false;
            yield return new WaitForSeconds(0.2f);

            this.isAddingIngredientFinished = true;

            this.MoveIngredientOutOfView(new Vector3(0f, 0.5f, 0f), 0.5f);
            yield return new WaitForSeconds(0.5f);

            Destroy(this.gameObject);
        }
    }
}
