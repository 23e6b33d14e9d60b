// Stand-in for DOTween's animation component: it holds one tween aimed at itself; nothing moves.
using UnityEngine;

namespace DG.Tweening
{
    public class DOTweenAnimation : MonoBehaviour
    {
        public Tween tween;

        private void Awake()
        {
            tween = new Tween(this);
        }

        /// <summary>
        /// The animations on this component's GameObject, this one included.
        /// </summary>
        public DOTweenAnimation[] GetDOTweenAnimations()
        {
            return gameObject.GetComponents<DOTweenAnimation>();
        }
    }
}
