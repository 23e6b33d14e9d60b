// Stand-in for DOTween's tween extensions: Play sets the playing flag.
namespace DG.Tweening
{
    public static class TweenExtensions
    {
        /// <summary>
        /// A null tween is let through, as DOTween does (it only warns).
        /// </summary>
        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null)
            {
                t.playing = true;
            }
            return t;
        }
    }
}
