namespace MILELOR
{
    /// <summary>
    /// 下载状态。Worked out by BuiltinDataComponent.RefreshDownloadState from the saved versions
    /// and the files on disk.
    /// </summary>
    public enum EnDownloadState
    {
        // 下载未完成，可继续下载
        UnDone,
        // 无下载记录
        Empty,
        // 未完成的下载属于旧版本
        DownloadingExpired,
        // 已下载的文件属于旧版本
        Expired,
        // 下载文件丢失
        FileInvalid,
        // 下载文件无法访问
        FileAccessDenied,
        // 下载完成
        Done
    }
}
