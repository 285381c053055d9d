/*
 * Extends the UI Button so that each click, after normal click handling, plays an optional sound
 * and a half-second scale shake. The shake runs on the button's RectTransform, which is looked up
 * once and cached.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Lordarex
{
    [RequireComponent(typeof(RectTransform))]
    public class UIButton : Button
    {
        public SoundQue clickSound;
        public bool animate = true;

        private RectTransform trans;
        private RectTransform Trans
        {
            get
            {
                if (trans == null)
                {
                    trans = GetComponent<RectTransform>();
                }
                return trans;
            }
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            // The base call runs first, so the button's click handling happens before the sound
            // and animation.
            base.OnPointerClick(eventData);

            if (clickSound != null)
            {
                SoundEffectManager.sem.PlaySound(clickSound);
            }

            if (animate)
            {
                // Completing the previous tween first makes rapid clicks restart the shake from
                // the finished scale instead of stacking shakes.
                Trans.DOKill(true);
                Trans.DOShakeScale(0.5f, 0.2f, 8, 90, true);
            }
        }
    }

}
