/*
 * Downloads one file of an update from the update server into the update folder under the startup
 * directory. The constructor rejects the target before any download if it would fall outside that
 * folder. DownFile starts an asynchronous download whose completion marks the instance done and
 * runs the caller's callback, so callers can chain downloads one after another.
 */
using System;
using System.IO;
using System.Net;


namespace 软件更新
{
    public class Down
    {
        private string _name;
        private string _version;
        private string _dir;
        private string path = System.Windows.Forms.Application.StartupPath;

        public Down(string __name, string __version ,string __dir)
        {
            _name = __name;
            _version = __version;
            _dir = __dir;
            // Throws during construction when the name resolves outside the update folder, for
            // example "..\x.exe", so that manifest entry never reaches a download.
            CheckInFolder(String.Format("{0}/update", path), String.Format("{0}/update/{1}", path, _name));
        }

        private static void CheckInFolder(string folder, string target)
        {
            var root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var full = Path.GetFullPath(target);
            if (!full.StartsWith(root, StringComparison.OrdinalIgnoreCase) || full.Length <= root.Length)
                throw new InvalidDataException("文件路径不在目录内: " + target);
        }
        public string url { get { return String.Format("{0}/SoftWare/pc/{1}/{2}", Post.Url, _version, _name); } }

        public string dir { get { return _dir; } }

        public bool isDown { get; set; }

        public void DownFile(Action completed)
        {
            using (var client = new WebClient())
            {
                client.DownloadFileCompleted += (s, e) =>
                {
                    if (e.Error != null)
                    {
                        Post.SaveErr(e.Error.ToString());
                        // Any download error is logged and ends the whole process, so isDown stays
                        // false and the callback never runs.
                        Environment.Exit(0);
                    }
                    this.isDown = true;
                    completed();
                };
                client.DownloadFileAsync(new Uri(url), String.Format("{0}/update/{1}", path, _name));
            }

        }
    }
}
