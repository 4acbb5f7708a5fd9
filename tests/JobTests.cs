/*
 * Runs each job of the updater end to end: a start with no arguments, the hidden background check
 * that downloads release 2.0, and the window that installs or cancels a download prepared by
 * Downloaded. Window tests find and click the updater by its 300×430 size through xdotool. They
 * assert on the files moved within app and on HHM.log.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace 软件更新.Tests
{
    // One test for each thing the updater does, each through the built updater as the main program starts it.
    public class JobTests
    {
        [Fact]
        public void StartWithoutArgumentStopsAtTheMessage()
        {
            using (var install = new Install())
            using (var updater = install.Start(""))
            {
                // Output holding one id still splits into one element, so a count above one means
                // at least two visible windows are listed.
                Install.WaitFor(() => Install.Xdotool("search --onlyvisible --name \"\"").Trim().Split('\n').Length > 1);
                Assert.False(updater.HasExited);
                updater.Kill();
            }
        }

        [Fact]
        public void BackgroundCheckDownloadsTheNewerRelease()
        {
            using (var install = new Install())
            {
                install.Serve();
                // 1.0 is older than the served 2.0, so the server returns a manifest and the
                // download runs.
                install.Run("1.0 hide");

                var manifest = XElement.Parse(install.Read("app/camera/update/update.txt"));
                Assert.Equal("2.0", manifest.Element("version").Value);
                Assert.Equal(Install.Notes, manifest.Element("text").Value);
                // The server turns the relative folder data into \data and the top folder into an
                // empty dir; sorting removes any dependence on GetFiles order, while the downloads
                // themselves lie flat in the update folder.
                Assert.Equal(new[] { "config.txt \\data", "readme.txt " },
                    manifest.Elements("file").Select(f => f.Attribute("name").Value + " " + f.Attribute("dir").Value).OrderBy(f => f));
                Assert.Equal(Install.Notes, install.Read("app/camera/update/updated.txt"));
                Assert.Equal("readme 2.0", install.Read("app/camera/update/readme.txt"));
                Assert.Equal("config 2.0", install.Read("app/camera/update/config.txt"));
            }
        }

        [Fact]
        public void WindowInstallsTheDownloadsThenStartsTheMainProgram()
        {
            using (var install = new Install())
            {
                install.Downloaded("\\data");
                using (var updater = install.Start("1.0"))
                {
                    Install.Click(218, 395);
                    // The removal of update.txt is taken as the end of the install; by then each
                    // file must sit in app under its dir.
                    Install.WaitFor(() => install.Read("app/camera/update/update.txt") == null);
                    Assert.Equal("readme 2.0", install.Read("app/readme.txt"));
                    Assert.Equal("config 2.0", install.Read("app/data/config.txt"));
                    Assert.Null(install.Read("app/camera/update/updated.txt"));
                    // HHM.log is still missing, so the install click alone does not start the main
                    // program; only the second click at the same point must lead to exit and a log
                    // beginning with started.
                    Assert.Null(install.Read("app/HHM.log"));

                    Install.Click(218, 395);
                    Assert.True(updater.WaitForExit(30000));
                    Assert.StartsWith("started", install.Read("app/HHM.log"));
                }
            }
        }

        [Fact]
        public void CancelStartsTheMainProgramAndInstallsNothing()
        {
            using (var install = new Install())
            {
                install.Downloaded("\\data");
                using (var updater = install.Start("1.0"))
                {
                    // A click nearer the window's left edge: afterwards HHM.log must exist, while
                    // app/readme.txt, the downloads and updated.txt are all left as Downloaded
                    // wrote them.
                    Install.Click(83, 395);
                    Assert.True(updater.WaitForExit(30000));
                    Assert.StartsWith("started", install.Read("app/HHM.log"));
                    Assert.Equal("readme 1.0", install.Read("app/readme.txt"));
                    Assert.Equal("readme 2.0", install.Read("app/camera/update/readme.txt"));
                    Assert.NotNull(install.Read("app/camera/update/updated.txt"));
                }
            }
        }
    }
}
