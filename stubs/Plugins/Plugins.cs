// Stand-ins for third-party Unity plug-ins the loading screen uses: DOTween (DG.Tweening), Curvy
// (FluffyUnderware.Curvy) and TouchScript. Plain: a tween sets its end value when played, the
// controller only keeps whether it plays, the gesture is a component that is enabled or not.
using UnityEngine;

namespace DG.Tweening
{
    public class Tween
    {
        internal System.Action onPlay;
    }

    public class Tweener : Tween
    {
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return new Tweener { onPlay = () => target.sizeDelta = endValue };
        }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween
        {
            t.onPlay?.Invoke();
            return t;
        }
    }
}

namespace FluffyUnderware.Curvy
{
    public class CurvyController : MonoBehaviour
    {
        public bool IsPlaying { get; private set; }

        public void Play()
        {
            IsPlaying = true;
        }
    }
}

namespace TouchScript.Gestures
{
    public class PressGesture : MonoBehaviour
    {
    }
}
