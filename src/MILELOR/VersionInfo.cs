/*
 * Holds fields parsed from version JSON. VersionInternal drives the download-state comparisons,
 * and the file name in UpdateUrl names the downloaded file.
 */
namespace MILELOR
{
    public class VersionInfo 
    {
        public string VersionPublic;
        public int VersionInternal;
        public string UpdateUrl;
        public int GamePackageLength;
        public int GamePackageHashCode;
        public string StartExe;
        public string H5URL;

        /// <summary>
        /// Multi-line text that is logged each time version info is parsed.
        /// </summary>
        public override string ToString()
        {
            return
                $"公共版本号:{VersionPublic}\n" +
                $"内部版本号:{VersionInternal}\n" +
                $"更新地址:{UpdateUrl}\n" +
                $"GamePackageLength:{GamePackageLength}\n" +
                $"GamePackageHashCode:{GamePackageHashCode}\n" +
                $"StartExe:{StartExe}\n" +
                $"H5URL:{H5URL}";
        }
    }
}
