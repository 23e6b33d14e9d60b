using GameFramework;

namespace MILELOR
{
    /// <summary>
    /// 资源路径
    /// </summary>
    public static class AssetUtility
    {
        /// <summary>
        /// For example "UIMainMenuForm" gives "Assets/GameMain/UI/UIForms/UIMainMenuForm.prefab".
        /// </summary>
        public static string GetUIFormAsset(string assetName)
        {
            return Utility.Text.Format("Assets/GameMain/UI/UIForms/{0}.prefab", assetName);
        }
    }
}
