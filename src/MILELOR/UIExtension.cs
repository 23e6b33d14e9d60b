/*
 * Adds helpers on CanvasGroup, Slider and UIComponent. Two coroutines ease an alpha or a slider
 * value to a target over time. The form lookup, open and close calls are keyed by an EnumUIForm or
 * integer id instead of an asset name. Ids resolve through GameEntry.Data to a UIData entry, and
 * AssetUtility turns that entry's Name into the asset name.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityGameFramework.Runtime;
using GameFramework.UI;
using UnityEngine.EventSystems;
namespace MILELOR
{
    public static class UIExtension
    {
        /// <summary>
        /// 淡入淡出
        /// </summary>
        public static IEnumerator FadeToAlpha(this CanvasGroup canvasGroup, float alpha, float duration)
        {
            float time = 0f;
            float originalAlpha = canvasGroup.alpha;

            // Time grows by the frame delta, and the lerp factor is time over duration; Lerp
            // clamps values past 1. The final assignment lands exactly on the target, including
            // when duration is zero or less and the loop never runs.
            while (time < duration)
            {
                time += Time.deltaTime;
                canvasGroup.alpha = Mathf.Lerp(originalAlpha, alpha, time / duration);
                yield return new WaitForEndOfFrame();
            }

            canvasGroup.alpha = alpha;
        }


        /// <summary>
        /// 进度条平滑
        /// </summary>
        public static IEnumerator SmoothValue(this Slider slider, float value, float duration)
        {
            float time = 0f;
            float originalValue = slider.value;

            // Uses the same stepping as FadeToAlpha, so after frames totalling half the duration
            // the value sits halfway between start and target.
            while (time < duration)
            {
                time += Time.deltaTime;
                slider.value = Mathf.Lerp(originalValue, value, time / duration);
                yield return new WaitForEndOfFrame();
            }

            slider.value = value;
        }

        public static UGuiForm GetUIForm(this UIComponent uiComponent, EnumUIForm uiFormId, string uiGroupName = null)
        {
            return uiComponent.GetUIForm((int)uiFormId, uiGroupName);
        }

        public static UGuiForm GetUIForm(this UIComponent uiComponent, int uiFormId, string uiGroupName = null)
        {
            UIData uiData = GameEntry.Data.GetData<UIData>(uiFormId);
            if (uiData == null)
            {
                return null;
            }

            string uiFormAssetName = AssetUtility.GetUIFormAsset(uiData.Name);
            UIForm uiForm = null;

            // Without a group name the form is searched across the whole component; with one, only
            // inside that group. Any miss along the way returns null.
            if (string.IsNullOrEmpty(uiGroupName))
            {
                uiForm = uiComponent.GetUIForm(uiFormAssetName);
                if (uiForm == null)
                {
                    return null;
                }

                return (UGuiForm)uiForm.Logic;
            }
           
            IUIGroup uiGroup = uiComponent.GetUIGroup(uiGroupName);
            if (uiGroup == null)
            {
                return null;
            }

            uiForm = (UIForm)uiGroup.GetUIForm(uiFormAssetName);
            if (uiForm == null)
            {
                return null;
            }

            return (UGuiForm)uiForm.Logic;
        }

        public static void CloseUIForm(this UIComponent uiComponent, UGuiForm uiForm)
        {
            uiComponent.CloseUIForm(uiForm.UIForm);
        }

        public static int? OpenUIForm(this UIComponent uiComponent, EnumUIForm uiFormId, object userData = null)
        {
            UIData uiData = GameEntry.Data.GetData<UIData>((int)uiFormId);
            if (uiData == null)
            {
                Log.Warning("Can not load UI form '{0}' from data table.", uiFormId.ToString());
                return null;
            }

            UIGroupData uiGroupData = GameEntry.Data.GetData<UIGroupData>(uiData.UIGroupId);
            string uiFormAssetName = AssetUtility.GetUIFormAsset(uiData.Name);

            // A single-instance form is refused, returning null, while one with the same asset is
            // loading or already open.
            if (!uiData.AllowMultiInstance)
            {
                if (uiComponent.IsLoadingUIForm(uiFormAssetName))
                {
                    return null;
                }

                if (uiComponent.HasUIForm(uiFormAssetName))
                {
                    return null;
                }
            }

            // Every form opens with the fixed priority 50. The return value is the id the
            // UIComponent gives the new form.
            int priority = 50;
            return uiComponent.OpenUIForm(uiFormAssetName, uiGroupData.Name,priority, uiData.PauseCoveredUIForm, userData);
        }
        
    }
}
