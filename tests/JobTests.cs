using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace 软件更新.Tests
{
    public class JobTests
    {
        [Fact]
        public void BackgroundCheckDownloadsTheNewerRelease()
        {
            using (var install = new Install())
            {
                install.Serve();
                install.Run("1.0 hide");

                var manifest = XElement.Parse(install.Read("app/camera/update/update.txt"));
                Assert.Equal("2.0", manifest.Element("version").Value);
                Assert.Equal(Install.Notes, manifest.Element("text").Value);
                Assert.Equal(new[] { "config.txt \\data", "readme.txt " },
                    manifest.Elements("file").Select(f => f.Attribute("name").Value + " " + f.Attribute("dir").Value).OrderBy(f => f));
                Assert.Equal(Install.Notes, install.Read("app/camera/update/updated.txt"));
                Assert.Equal("readme 2.0", install.Read("app/camera/update/readme.txt"));
                Assert.Equal("config 2.0", install.Read("app/camera/update/config.txt"));
            }
        }
    }
}
