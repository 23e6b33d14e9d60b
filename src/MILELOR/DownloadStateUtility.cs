/*
 * NeedReDownload returns true for DownloadingExpired, Empty, Expired and FileInvalid, and false
 * for the UnDone, Done and FileAccessDenied results of RefreshDownloadState.
 */
namespace MILELOR
{
    public class DownloadStateUtility
    {
        public static bool NeedReDownload(EnDownloadState downloadState)
        {
            return downloadState == EnDownloadState.DownloadingExpired
                || downloadState == EnDownloadState.Empty
                || downloadState == EnDownloadState.Expired
                || downloadState == EnDownloadState.FileInvalid;
        }
    }
}
