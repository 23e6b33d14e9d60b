using System;
using System.Globalization;
using System.IO;
using UnityGameFramework.Runtime;

namespace MILELOR
{
    /// <summary>
    /// 系统工具：磁盘空间与大小文本
    /// </summary>
    public static class SystemUtility
    {
        private const long KB = 1024L;
        private const long MB = 1024L * KB;
        private const long GB = 1024L * MB;

        /// <summary>
        /// 获取路径所在磁盘的剩余空间（字节）。Space a user may write, quotas taken into
        /// account. A path without a root, such as "D:/Games" where there are no drive letters,
        /// or a drive that is missing or not ready, gives 0.
        /// </summary>
        public static long GetHardDiskFreeSpace(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return 0;
            }

            try
            {
                string root = Path.GetPathRoot(path);
                if (string.IsNullOrEmpty(root))
                {
                    return 0;
                }

                DriveInfo driveInfo = new DriveInfo(root);
                if (!driveInfo.IsReady)
                {
                    return 0;
                }

                return driveInfo.AvailableFreeSpace;
            }
            catch (Exception e)
            {
                // Bad characters in the path and unknown drives both land here.
                Log.Warning("获取磁盘空间失败 " + path + " " + e.Message);
                return 0;
            }
        }

        /// <summary>
        /// 字节数转为文本，例如 512B、1.5KB、20MB、3.25GB。Zero (and anything below) reads
        /// "0KB", the same text the download form shows for a paused speed.
        /// </summary>
        public static string GetByteLengthString(long byteLength)
        {
            if (byteLength <= 0)
            {
                return "0KB";
            }

            if (byteLength < KB)
            {
                return byteLength.ToString(CultureInfo.InvariantCulture) + "B";
            }

            if (byteLength < MB)
            {
                return ((double)byteLength / KB).ToString("0.##", CultureInfo.InvariantCulture) + "KB";
            }

            if (byteLength < GB)
            {
                return ((double)byteLength / MB).ToString("0.##", CultureInfo.InvariantCulture) + "MB";
            }

            return ((double)byteLength / GB).ToString("0.##", CultureInfo.InvariantCulture) + "GB";
        }
    }
}
