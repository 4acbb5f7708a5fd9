/*
 * Drives the built updater through the Install helper to check the cases where it should do
 * nothing, log an error or refuse a path. Most checks assert which files exist afterwards under
 * app and app/camera.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

namespace 软件更新.Tests
{
    // The branches and error paths that the jobs rest on.
    public class BranchTests
    {
        [Fact]
        public void BackgroundCheckWritesNothingWithoutANewerRelease()
        {
            using (var install = new Install())
            {
                install.Serve();
                // Posting 2.0 while the newest release is also 2.0 is not newer, so the server
                // answers with an empty d and no file or err.txt appears.
                install.Run("2.0 hide");
                Assert.Empty(Directory.GetFiles(install.Update));
                Assert.Null(install.Read("app/camera/err.txt"));
            }
        }

        [Fact]
        public void UnreachableServerIsLoggedAndNothingWritten()
        {
            using (var install = new Install())
            {
                // Serve is never called, so nothing listens on the proxy port and the request
                // fails.
                install.Run("1.0 hide");
                Assert.Contains("WebException", install.Read("app/camera/err.txt"));
                Assert.Empty(Directory.GetFiles(install.Update));
            }
        }

        [Fact]
        public void FailedDownloadIsLoggedAndNotMarkedDone()
        {
            using (var install = new Install())
            {
                install.Serve();
                // A file of the release that the server fails to send: a link to nothing.
                Process.Start("ln", "-s missing \"" + Path.Combine(install.App, "../releases/2.0/lost.txt") + "\"").WaitForExit();
                // The server lists the dangling link in the manifest but cannot send it, so the
                // download fails and updated.txt is never written.
                install.Run("1.0 hide");
                Assert.Contains("WebException", install.Read("app/camera/err.txt"));
                Assert.Null(install.Read("app/camera/update/updated.txt"));
            }
        }

        [Fact]
        public void WindowModeWithoutUpdatedTxtExitsAtOnce()
        {
            using (var install = new Install())
                install.Run("1.0");
        }

        [Fact]
        public void DownloadNameLeavingUpdateIsRefused()
        {
            // The Down constructor is expected to throw for a name that steps up out of its
            // folder.
            Assert.Throws<InvalidDataException>(() => new Down("../readme.txt", "2.0", ""));
        }

        [Fact]
        public void InstallTargetLeavingAppIsRefused()
        {
            using (var install = new Install())
            {
                // A dir of \..\.. points config.txt above app; even readme.txt, listed first with
                // an empty dir, must stay unmoved, and update.txt must remain.
                install.Downloaded("\\..\\..");
                using (var updater = install.Start("1.0"))
                {
                    Install.Click(218, 395);
                    Install.WaitFor(() => (install.Read("app/camera/err.txt") ?? "").Contains("文件路径不在目录内"));
                    if (!updater.HasExited) updater.Kill();
                    Assert.Equal("readme 2.0", install.Read("app/camera/update/readme.txt"));
                    Assert.Equal("readme 1.0", install.Read("app/readme.txt"));
                    Assert.NotNull(install.Read("app/camera/update/update.txt"));
                }
            }
        }
    }
}
