/*
 * Builds each download case from two settings records and a file written to the download folder,
 * then checks the state that BuiltinData.RefreshDownloadState reports. Start and Version come from
 * the LauncherTest base.
 */
using System.IO;
using Xunit;

namespace MILELOR.Tests
{
    public class DownloadStateTests : LauncherTest
    {
        /// <summary>
        /// Every branch of RefreshDownloadState: the records of an unfinished and of a finished
        /// download against version 107, and the file on disk ("partial", "whole" or none; a
        /// trailing "!" holds it locked).
        /// </summary>
        [Theory]
        [InlineData(0, 0, "", EnDownloadState.Empty)]
        [InlineData(0, 106, "whole", EnDownloadState.Expired)]
        [InlineData(106, 0, "partial", EnDownloadState.DownloadingExpired)]
        [InlineData(107, 0, "partial", EnDownloadState.UnDone)]
        [InlineData(107, 0, "", EnDownloadState.FileInvalid)]
        [InlineData(0, 107, "", EnDownloadState.FileInvalid)]
        [InlineData(0, 107, "whole", EnDownloadState.Done)]
        [InlineData(107, 0, "partial!", EnDownloadState.FileAccessDenied)]
        [InlineData(0, 107, "whole!", EnDownloadState.FileAccessDenied)]
        public void TheRecordsAndTheFileOnDiskGiveTheDownloadState(int downloadingVersion, int downloadVersion, string file, EnDownloadState expected)
        {
            Start(Version());
            GameEntry.Setting.SetInt(Constant.Setting.DownloadingVersion, downloadingVersion);
            GameEntry.Setting.SetInt(Constant.Setting.DownloadVersion, downloadVersion);
            Directory.CreateDirectory(DownloadFolder);
            // A "partial" case writes the path with ".download" appended, and a "whole" case
            // writes the bare path. For "partial!", both StartsWith("partial") and EndsWith("!")
            // hold, so the .download file is written and then locked.
            string path = GameEntry.BuiltinData.DownloadFilePath + (file.StartsWith("partial") ? ".download" : string.Empty);
            if (file.Length > 0)
            {
                // 1234 zero bytes, the length that the UnDone case expects as PreDownloadLength.
                File.WriteAllBytes(path, new byte[1234]);
            }

            // A using statement with null is legal and disposes nothing. The FileShare.None handle
            // is held only while the state is refreshed.
            using (file.EndsWith("!") ? File.Open(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None) : null)
            {
                Assert.Equal(expected, GameEntry.BuiltinData.RefreshDownloadState());
            }
            // Only the (107, 0, "partial") row reaches this check.
            if (expected == EnDownloadState.UnDone)
            {
                Assert.Equal(1234, GameEntry.BuiltinData.PreDownloadLength);
            }
        }
    }
}
