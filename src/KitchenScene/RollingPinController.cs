/*
 * Lets the player drag a rolling pin along one world axis, clamping its travel around a saved
 * start point. While it moves, the pin spins by the frame-to-frame change in travel and a drag
 * sound plays, and on release it eases back to the start point. Reset or ResetAbeam must run first
 * to set the range and start point and to enable dragging. ResetAbeam first tweens the pin to a
 * crosswise pose and switches the drag axis from y to x.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using BakingCommon;

namespace KitchenScene
{
    public class RollingPinController : MonoBehaviour
    {
        public bool IsAllowDrag;
        public bool IsDrag;
        /// <summary>
        /// Divisor that turns pointer travel into pin travel; each ResetAbeam call halves it again,
        /// so the pin follows the pointer more closely.
        /// </summary>
        private float touchAbate = 4;
        private float moveRange = 1000;
        private Vector3 startPosition;
        /// <summary>
        /// Current clamped travel from startPosition; LateUpdate copies it into lastTemptCurrent so
        /// Update sees one frame's change.
        /// </summary>
        private float temptCurrent;
        private float lastTemptCurrent;
        private bool isAbeam = false;
        private float rotateSpeed = 200;
        private float draggingCountDown;
        private AudioSource dragAudio;

        public void Reset(float moveRange = 0.07f)
        {
            isAbeam = false;
            this.moveRange = moveRange;
            SaveStartPos();
            IsAllowDrag = true;
        }

        /// <summary>
        /// Returns the tween length so callers can wait on it; InitDelay saves the start point and
        /// enables dragging only after that same duration, so the start point is the finished pose.
        /// </summary>
        public float ResetAbeam(float moveRange = 0.07f)
        {
            isAbeam = true;
            touchAbate /= 2;
            this.moveRange = moveRange;
            float duration = 0.5f;

            Sequence s = DOTween.Sequence();
            s.Append(transform.DOLocalRotate(new Vector3(-90, 0, 90), duration));

            s.Insert(0f, transform.DOScale(Vector3.one, duration));
            s.Insert(0f, transform.DOLocalMove(new Vector3(0.265f, -0.083f, -0.146f), duration));


            StartCoroutine(InitDelay(duration));

            return duration;
        }

        IEnumerator InitDelay(float durarion)
        {
            yield return new WaitForSeconds(durarion);
            SaveStartPos();
            IsAllowDrag = true;
        }

        public void EndRoll()
        {
            IsAllowDrag = false;
        }

        public void Update()
        {
            if (IsDrag)
            {
                // Starts the sound only when none is playing, so a long drag repeats it without
                // overlapping copies.
                if (dragAudio == null || !dragAudio.isPlaying)
                {
                    dragAudio = SoundManager.Instance.PlaySoundSource("07001", false);
                }
                // The sign of the travel change sets the spin direction, and abeam mode spins the
                // opposite way at twice the speed.
                var subTempt = temptCurrent - lastTemptCurrent;
                if (isAbeam)
                {
                    transform.Rotate(new Vector3(subTempt, 0, 0), Time.deltaTime * rotateSpeed * 2);
                }
                else
                {
                    transform.Rotate(new Vector3(-subTempt, 0, 0), Time.deltaTime * rotateSpeed);
                }
            }
        }

        private void SaveStartPos()
        {
            startPosition = transform.position;
        }

        void LateUpdate()
        {
            lastTemptCurrent = temptCurrent;
        }

        private void OnMouseUp()
        {
            IsDrag = false;
            if (!IsAllowDrag)
            {
                return;
            }
            // IsDrag is cleared first so spinning stops even when dragging is disabled, but the
            // pin only springs back when dragging is still allowed.
            transform.DOMove(startPosition, 0.5f).SetEase(Ease.OutQuint);
        }

        /// <summary>
        /// Unity runs this as a coroutine, moving the pin once per physics step while the left
        /// button stays held.
        /// </summary>
        private IEnumerator OnMouseDown()
        {
            if (IsAllowDrag)
            {
                Vector3 screenSpace = Camera.main.WorldToScreenPoint(transform.position);
                // Keeps the grab point's offset from the pin so it does not jump to the pointer,
                // and projects the pointer at the pin's own depth.
                Vector3 offset = transform.position - Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenSpace.z));
                IsDrag = true;
                while (Input.GetMouseButton(0))
                {
                    if (!IsAllowDrag)
                        break;
                    var curScreenSpace = new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenSpace.z);
                    var curPosition = Camera.main.ScreenToWorldPoint(curScreenSpace) + offset;

                    if (isAbeam)
                    {
                        curPosition.y = startPosition.y;
                        // With touchAbate 2 and moveRange 0.07, a pointer 0.1 right of start gives
                        // 0.05, while 0.3 gives 0.15, which is clamped to 0.07.
                        temptCurrent = (curPosition.x - startPosition.x) / touchAbate;
                        temptCurrent = temptCurrent > moveRange ? moveRange : temptCurrent;
                        temptCurrent = temptCurrent < -moveRange ? -moveRange : temptCurrent;
                        // A change smaller than 0.001 counts as holding still, so Update stops
                        // spinning the pin.
                        if (temptCurrent - lastTemptCurrent < 0.001 && temptCurrent - lastTemptCurrent > -0.001)
                        {
                            IsDrag = false;
                        }
                        else
                        {
                            IsDrag = true;
                        }
                        curPosition.x = startPosition.x + temptCurrent;
                    }
                    else
                    {
                        curPosition.x = startPosition.x;
                        temptCurrent = (curPosition.y - startPosition.y) / touchAbate;

                        temptCurrent = temptCurrent > moveRange ? moveRange : temptCurrent;
                        temptCurrent = temptCurrent < -moveRange ? -moveRange : temptCurrent;
                        if (temptCurrent - lastTemptCurrent < 0.001 && temptCurrent - lastTemptCurrent > -0.001)
                        {
                            IsDrag = false;
                        }
                        else
                        {
                            IsDrag = true;
                        }
                        curPosition.y = startPosition.y + temptCurrent;
                        // Moving up also shifts the pin toward negative z by twice the travel, so
                        // a travel of 0.07 moves it 0.14.
                        curPosition.z = startPosition.z - temptCurrent * 2;
                    }
                    transform.position = curPosition;
                    yield return new WaitForFixedUpdate();
                }
            }
        }
    }
}
