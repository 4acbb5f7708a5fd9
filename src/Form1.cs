/*
 * Shows the notes of a downloaded update in a borderless window and, when the start image is
 * clicked, moves the downloaded files into place on a background thread. The file list comes from
 * the manifest saved by the hidden download pass, and each source and target is resolved and
 * checked against its root before any move. Progress widens a bar label, and afterwards both
 * marker files are deleted and the start image switches to launching the main program.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using System.Xml.Linq;

namespace 软件更新
{
    public partial class Form1 : Form
    {
        #region 窗体无边框可拖动
        public const int WM_NCLBUTTONDOWN = 0xA1;
        public const int HT_CAPTION = 0x2;

        [DllImport("User32.dll")]
        public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);
        #endregion

        string path = "";
        private PictureBox start;
        private PictureBox cancel;
        private HTTransparentLabel label1;
        private PictureBox pictureBox1;
        private Label label2;

        public Form1()
        {
            InitializeComponent();
            label1.Text = File.ReadAllText(Program.updatedPath);
            // Destinations are built from the parent of the startup folder, not from the startup
            // folder itself.
            path = Directory.GetParent(Application.StartupPath).FullName;
            Console.Write("colse");
        }

        private void install(object sender, EventArgs e)
        {
            new Thread(() =>
            {
                // Read before the bar is shrunk to zero; it is the full width, which is used for
                // progress and restored at the end.
                int w=  label2.Width;

                invoke(() => { start.Enabled = false; label2.Visible = pictureBox1.Visible = true; label2.Width = 0; });

                var files = XElement.Parse(File.ReadAllText(Program.updatePath))
                .Elements("file")
                .Select(t => Tuple.Create(t.Attribute("name").Value, t.Attribute("dir").Value))
                .Select(t => Tuple.Create(
                    InFolder(path + "\\camera\\update", path + "\\camera\\update\\" + t.Item1),
                    InFolder(path, path + t.Item2 + "\\" + t.Item1)))
                .ToArray();
                var i = 1;
                foreach (var t in files)
                {
                    // Invoke blocks until the UI thread runs this, so i is read before it is
                    // incremented; with 3 files and w = 200 the bar goes 50, 100, 150, then back
                    // to w at the end.
                    invoke(() => label2.Width = (int)((double)i / (files.Length + 1) * w));
                    Console.WriteLine(label2.Width);

                    var target = t.Item2;
                    // File.Move fails when the target exists, so the old file is removed first.
                    if (File.Exists(target))
                    {
                        File.Delete(target);
                    }
                    File.Move(t.Item1, target);
                    i += 1;
                    Thread.Sleep(100);
                }
                File.Delete(Program.updatePath);
                File.Delete(Program.updatedPath);

                invoke(() =>
                {
                    label2.Width = w;
                    start.Image = 软件更新.Properties.Resources.complete;
                    start.Enabled = true;
                    // Swapping the handler makes the next click launch the program instead of
                    // installing again.
                    start.Click -= install;
                    start.Click += exit;
                });
            }).Start();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && this.WindowState == FormWindowState.Normal)
            {
                // Releasing capture and posting a caption hit lets Windows drag the borderless
                // window as if by its title bar.
                this.Capture = false;
                SendMessage(this.Handle, WM_NCLBUTTONDOWN, HT_CAPTION, 0);
            }
        }

        private void exit(object sender, EventArgs e)
        {
            try
            {
                Process GameProcess = new Process();
                GameProcess.StartInfo.FileName = path + "/HHM.exe";
                GameProcess.StartInfo.CreateNoWindow = true;
                GameProcess.StartInfo.UseShellExecute = true;
                GameProcess.Start();
                GameProcess.Close();
                // Reached only after the program starts; on failure the error is shown and the
                // window stays open.
                Environment.Exit(0);
            }
            catch (Exception a)
            {
                MessageBox.Show(a.ToString());
            }
        }

        void invoke(Action a)
        {
            Invoke(a);
        }

        private static string InFolder(string folder, string target)
        {
            // The trailing separator stops a sibling such as "update2" from matching "update", and
            // the length check rejects the folder itself.
            var root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var full = Path.GetFullPath(target);
            if (!full.StartsWith(root, StringComparison.OrdinalIgnoreCase) || full.Length <= root.Length)
                throw new InvalidDataException("文件路径不在目录内: " + target);
            return full;
        }
    }
}
