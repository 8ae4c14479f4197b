/*
 * Adapts the older CondimentIngredientBase by plugging callbacks in Start. It tilts to
 * rotateAngles over 0.3 seconds on entering the zone. On put-back or fly-off it rotates back to
 * the rotation recorded at Start and stops particles and audio. useLocalRotation chooses local or
 * world rotation both for recording and for tweening.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using BakingCommon;

namespace KitchenScene {
  public class CondimentIngredientController : CondimentIngredientBase {
    public Vector3 rotateAngles;
    public bool useLocalRotation;
    
    private Vector3 originRotation;

    /// <summary>
    /// Only assigns fields, so the restore rotation recorded in Start is unchanged.
    /// </summary>
    public void Reset(Collider targetCollider, Vector3 rotateAngles, Vector3 flyOffOffset, float zOffset, float pourAccumulatedTime, float completeDuration) {
      this.targetCollider = targetCollider;
      this.rotateAngles = rotateAngles;
      this.zOffset = zOffset;
      this.pourAccumulatedTime = pourAccumulatedTime;
      this.flyOffOffset = flyOffOffset;
      this.completeDuration = completeDuration;
    }

    protected override void Start() {
      base.Start();

      if (useLocalRotation) {
        originRotation = transform.localRotation.eulerAngles;
      } else {
        originRotation = transform.rotation.eulerAngles;
      }

      //调料被放回去时的动作
      PutBackFunction = CondimentPutBack;
      // The zone event is subscribed with +=, whereas the put-back and fly-off callbacks replace
      // any previous ones.
      OnInZone += CondimentOnPour;
      FlyOffFunction = CondimentFlyOff;
    }

    private void CondimentOnPour (object sender, EventArgs e) {
      if (useLocalRotation) {
        transform.DOLocalRotate(rotateAngles, 0.3f);
      } else {
        transform.DORotate(rotateAngles, 0.3f);
      }
    }

    private void CondimentPutBack (CondimentIngredientBase condiment, Vector3 origin) {
      if (useLocalRotation) {
        condiment.transform.DOLocalRotate(originRotation, 0.3f);
      } else {
        condiment.transform.DORotate(originRotation, 0.3f);
      }
      // Dragging stays blocked until the 0.5 second return move completes.
      canDragInternally = false;
      pouringParticles.Stop();
      aud.Stop();
      condiment.transform.DOMove(origin, 0.5f).OnComplete(() => {
        canDragInternally = true;
      });
    }
    
    private float CondimentFlyOff (CondimentIngredientBase condiment, Vector3 target) {
      DebugLogger.Log("flyOff");
      if (useLocalRotation) {
        condiment.transform.DOLocalRotate(originRotation, 0.3f);
      } else {
        condiment.transform.DORotate(originRotation, 0.3f);
      }
      pouringParticles.Stop();
      aud.Stop();

      // Returns whatever the base default fly-off yields after the local cleanup.
      return CondimentIngredientBase.DefaultFlyOffFunction(condiment, target);
    }
  }
}
