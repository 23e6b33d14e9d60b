/*
 * Forwards each pointer-down on this UI object to GameEntry.WindowsForm, passing the raw event
 * data unchanged.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using GameFramework.Event;
using UnityGameFramework.Runtime;

namespace MILELOR
{
    /// <summary>
    /// 窗体工具
    /// </summary>
    public class WindowFormDragTool : MonoBehaviour,IPointerDownHandler
    {
        public void OnPointerDown(PointerEventData eventData)
        {
            GameEntry.WindowsForm.OnPointerDown(eventData);
        }
    }
}
