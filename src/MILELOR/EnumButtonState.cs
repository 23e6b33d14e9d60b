namespace MILELOR
{
    /// <summary>
    /// 功能按钮状态。The value indexes the main menu's labels and icons, so the order must not
    /// change: index 3 to 5 are the states whose icon is shown at full size.
    /// </summary>
    public enum EnumButtonState
    {
        // 检查版本
        CheckVersion,
        // 获取版本信息网络错误
        GetGameInfoNetError,
        // 重新连接
        ReConnect,
        // 获取游戏
        GetGame,
        // 开始更新
        StartUpdate,
        // 继续下载
        ResumeDownload,
        // 暂停下载
        PauseDownload,
        // 开始解压
        StartDecompress,
        // 开始游戏
        StartGames,
        // 错误
        Error
    }
}
