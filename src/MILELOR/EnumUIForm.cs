namespace MILELOR
{
    /// <summary>
    /// 界面编号。Each value is the Id of the form's row in UIForm.json.
    /// </summary>
    public enum EnumUIForm
    {
        // 主界面
        UIMainMenuForm = 1,
        // 下载界面
        UIDownloadForm = 2,
        // 解压界面
        UIDecompressForm = 3
    }
}
