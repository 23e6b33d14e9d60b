using GameFramework.Event;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace MILELOR
{
    /// <summary>
    /// 界面基类。Events subscribed through Subscribe are all undone when the form closes, and
    /// the form fades in each time it opens.
    /// </summary>
    public abstract class UGuiForm : UIFormLogic
    {
        private const float FadeTime = 0.3f;

        private CanvasGroup m_CanvasGroup = null;
        private readonly List<KeyValuePair<int, EventHandler<GameEventArgs>>> m_EventHandlers = new List<KeyValuePair<int, EventHandler<GameEventArgs>>>();

        /// <summary>
        /// 订阅事件，界面关闭时自动取消订阅。
        /// </summary>
        protected void Subscribe(int id, EventHandler<GameEventArgs> handler)
        {
            GameEntry.Event.Subscribe(id, handler);
            // The same delegate is kept, so OnClose unsubscribes exactly what was subscribed.
            m_EventHandlers.Add(new KeyValuePair<int, EventHandler<GameEventArgs>>(id, handler));
        }

        protected override void OnInit(object userData)
        {
            base.OnInit(userData);
            m_CanvasGroup = gameObject.GetOrAddComponent<CanvasGroup>();
        }

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // Starts transparent and fades in; a fade left from an earlier open is stopped first.
            m_CanvasGroup.alpha = 0f;
            StopAllCoroutines();
            StartCoroutine(m_CanvasGroup.FadeToAlpha(1f, FadeTime));
        }

        protected override void OnClose(bool isShutdown, object userData)
        {
            foreach (KeyValuePair<int, EventHandler<GameEventArgs>> eventHandler in m_EventHandlers)
            {
                GameEntry.Event.Unsubscribe(eventHandler.Key, eventHandler.Value);
            }
            m_EventHandlers.Clear();
            base.OnClose(isShutdown, userData);
        }
    }
}
