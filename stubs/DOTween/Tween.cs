// Stand-in for DOTween's tween: a target and a playing flag.
namespace DG.Tweening
{
    public class Tween
    {
        public object target;

        internal bool playing;

        public Tween(object target)
        {
            this.target = target;
        }
    }
}
