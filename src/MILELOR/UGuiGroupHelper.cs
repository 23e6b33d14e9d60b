/*
 * Gives a UI group its own Canvas and GraphicRaycaster on Awake, then maps the group's depth onto
 * that Canvas's sorting order so that groups stack by depth. SetDepth stores the depth and applies
 * it at once. Start applies the stored depth again and stretches the group's RectTransform to fill
 * its parent.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGameFramework.Runtime;

namespace MILELOR
{ 
    public class UGuiGroupHelper : UIGroupHelperBase
    {
        public const int DepthFactor = 100;

        private int m_Depth = 0;
        private Canvas m_CachedCanvas = null;

        public override void SetDepth(int depth)
        {
            m_Depth = depth;
            m_CachedCanvas.overrideSorting = true;
            // Each depth step is worth 100 sorting orders, so depth 3 gives sortingOrder 300.
            m_CachedCanvas.sortingOrder = DepthFactor * depth;
        }
        private void Awake()       { 
            m_CachedCanvas = gameObject.GetOrAddComponent< Canvas>();
            gameObject.GetOrAddComponent<GraphicRaycaster>();
        }

        private void Start()
        {
            m_CachedCanvas.overrideSorting = true;
            m_CachedCanvas.sortingOrder = DepthFactor * m_Depth;

            RectTransform rectTransform = GetComponent<RectTransform>();
            rectTransform.anchorMin = Vector2.zero;
            rectTransform.anchorMax = Vector2.one;
            rectTransform.anchoredPosition = Vector2.zero;
            rectTransform.sizeDelta = Vector2.zero;
        }
    
    }
}
