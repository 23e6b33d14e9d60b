// Stand-in for Game Framework's UI interfaces: a group of open forms and a form as the group sees it.
namespace GameFramework.UI
{
    /// <summary>
    /// Callers cast it to UnityGameFramework.Runtime.UIForm.
    /// </summary>
    public interface IUIForm
    {
    }

    public interface IUIGroup
    {
        /// <summary>
        /// The first open form loaded from the asset, or null.
        /// </summary>
        IUIForm GetUIForm(string uiFormAssetName);
    }
}
