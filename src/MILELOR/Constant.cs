namespace MILELOR
{
    /// <summary>
    /// 常量
    /// </summary>
    public static class Constant
    {
        /// <summary>
        /// 用户设置的键名。The values are kept by the setting component between runs, so a name
        /// must not change once released.
        /// </summary>
        public static class Setting
        {
            // 用户选择的存储路径
            public const string StorePath = "Setting.StorePath";
            // 已下载完成的内部版本号，0 为无记录
            public const string DownloadVersion = "Setting.DownloadVersion";
            // 已下载完成的公共版本号
            public const string DownloadVersionStr = "Setting.DownloadVersionStr";
            // 正在下载的内部版本号，0 为无记录
            public const string DownloadingVersion = "Setting.DownloadingVersion";
            // 已解压完成的内部版本号，0 为无记录
            public const string DecompressVersion = "Setting.DecompressVersion";
            // 解压后的执行文件路径
            public const string ExeFile = "Setting.ExeFile";
        }
    }
}
