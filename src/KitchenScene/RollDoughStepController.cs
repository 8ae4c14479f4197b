/*
 * Runs the dough-rolling cooking step on top of CookingStepController. StartStepProcedure fills
 * stepActionList with a two-second wait and then RollToFlat, and afterwards hands control to the
 * base procedure. RollToFlat moves the camera, brings the rolling pin in, arms it for five seconds
 * of rolling, and enables raycasts and the indication countdown. When the pin reports the
 * animation finished, it undoes these steps and parks the pin. Reset parks the pin quickly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace KitchenScene
{
	public class RollDoughStepController : CookingStepController
	{
		public RollDoughStepRollingPinController rollingPinController;
		public IndicationController indication;

		protected void Awake()
		{
			base.Awake();
			hiddenObjects.Add(GameObject.Find("SceneObjects/ganmianzhang"));
		}

		public override void SwitchCamera()
		{
			mainCameraController.MoveToPizzaDoughCamera (0.5f);
		}

		public override IEnumerator StartStepProcedure(Action start, Action end, Action callBack)
		{
			// A fresh list is built on each run, so actions from an earlier run are not repeated.
			stepActionList = new List<StepActionDelegate> ();

			yield return StartCoroutine (LoadStepData ());

			yield return StartCoroutine (base.StartStepProcedure (start, end, callBack));
		}

		protected override void Reset()
		{
			base.Reset ();

			// The pin goes to its parked pose in 0.1 s, faster than the 0.5 s used during the
			// step.
			rollingPinController.SwitchRollingPin (false, 0.1f, 0f);
		}

		private IEnumerator LoadStepData()
		{
			stepActionList.Add (new StepActionDelegate (WaitSomeTimes));
			stepActionList.Add(new StepActionDelegate(RollToFlat));

			yield return null;
		}

		private IEnumerator WaitSomeTimes()
		{
			yield return new WaitForSeconds (2f);
		}
        
		private IEnumerator RollToFlat()
		{
			// The camera move's return value is used as the wait in seconds, so the pin only
			// appears once the camera has arrived.
			yield return new WaitForSeconds(mainCameraController.MoveToPizzaDoughCamera (0.5f));
			
			rollingPinController.SwitchRollingPin (true, 0.5f, 0f);

			// The wait matches the 0.5 s pin tween, so Init records the pin's in-use pose as its
			// start position.
			yield return new WaitForSeconds (0.5f);
			
			// This overrides the pin's default trigger name, and Init(5) requires five seconds of
			// active rolling before the roll finishes.
			rollingPinController.animatorTriggerString = "whole";
			rollingPinController.Init (5f);

			mainCameraController.SwitchPhysicsRaycaster (true);

			indication.indicationCountDown = 0.5f;
			indication.isIndicationCountingDown = true;
			// The loop polls once per frame and ends only when the pin's EndAnimation sets
			// isAnimationFinished.
			while (!rollingPinController.isAnimationFinished)
			{
				yield return null;
			}
			indication.isIndicationCountingDown = false;

			mainCameraController.SwitchPhysicsRaycaster (false);

			rollingPinController.SwitchRollingPin (false, 0.5f, 0f);
		}
	}
}
