// Stand-in for DOTween (DG.Tweening): the shortcuts of DOTween's modules on types outside the engine core (Sprite:
// SpriteRenderer; UI: Image, Slider; Audio: AudioSource), and SetEase with an AnimationCurve.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleSprite
    {
        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
            => DOTween.Make(target, () => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue, duration, false);
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOColor(this Image target, Color endValue, float duration)
            => DOTween.Make(target, () => target.color, c => target.color = c, endValue, duration);
        public static Tweener DOValue(this Slider target, float endValue, float duration, bool snapping = false)
            => DOTween.Make(target, () => target.value, v => target.value = v, endValue, duration, snapping);
    }

    public static class DOTweenModuleAudio
    {
        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
            => DOTween.Make(target, () => target.volume, v => target.volume = v, endValue, duration, false);
    }

    public static class DOTweenCurveEase
    {
        /// <summary>Eases by the curve's value at the normalized time (the curve should run from 0 to 1).</summary>
        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            if (t != null && t.active && animCurve != null) t.customEase = animCurve.Evaluate;
            return t;
        }
    }
}
