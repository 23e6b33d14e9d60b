// Stand-in for DOTween's static entry: Kill stops the playing tweens aimed at a target.
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        /// <summary>
        /// Only the tweens that DOTweenAnimation components hold are known: those on the target's
        /// GameObject whose target it is. Returns how many were playing and are stopped now.
        /// Complete would jump them to their end, which is where nothing-moving tweens are.
        /// </summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            Component component = targetOrId as Component;
            if (component == null)
            {
                return 0;
            }

            int count = 0;
            foreach (DOTweenAnimation animation in component.gameObject.GetComponents<DOTweenAnimation>())
            {
                if (animation.tween != null && animation.tween.target == targetOrId && animation.tween.playing)
                {
                    animation.tween.playing = false;
                    count++;
                }
            }
            return count;
        }
    }
}
