/*
 * Entry point that runs in one of two modes, chosen by the second argument. With "hide" it asks
 * the server for a newer version, saves the manifest as update.txt, downloads the listed files one
 * at a time and then writes the notes to updated.txt. Without it, the update window opens only
 * when updated.txt exists, and installing deletes both files. The first argument, the current
 * version, is required in both modes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Windows.Forms;
using System.Text;
using System.Diagnostics;
using System.Threading;

namespace 软件更新
{
    static class Program
    {
        /// <summary>
        /// update.txt holds the server manifest; updated.txt exists only after every download has
        /// finished, and its text is the notes.
        /// </summary>
        public static string updatePath = String.Format("{0}\\update\\update.txt", Application.StartupPath);
        public static string updatedPath = String.Format("{0}\\update\\updated.txt", Application.StartupPath);
        private static CancellationTokenSource cts = new System.Threading.CancellationTokenSource();

        [STAThread]
        static void Main(string[] Args)
        {
            if (Args.Length < 1)
            {
                MessageBox.Show("应用启动失败，请从正常渠道启动");
                Environment.Exit(0);
            }
            try
            {
                var downloaded = File.Exists(updatedPath);
                if (Args.Length >= 2 && Args[1] == "hide")
                {
                    // A finished but uninstalled download already exists, so the check is skipped.
                    if (downloaded) Environment.Exit(0);
                    var text = new Post().CheckVersion(Args[0]);
                    if (text == "") Environment.Exit(0);
                    var manifest = XElement.Parse(text);
                    var serverVersion = manifest.Element("version").Value;
                    var notes = manifest.Element("text").Value;
                    var files = new List<Down>();
                    manifest.Elements("file")
                        .Select(t =>
                        {
                            files.Add(new Down(t.Attribute("name").Value, serverVersion, t.Attribute("dir").Value));
                            return "";
                        }).Count();
                    File.WriteAllText(updatePath, text);
                    downFile(files, notes);
                    // The downloads complete on other threads, so this loop keeps the process
                    // alive until downFile cancels the token after the last file.
                    while (true)
                    {
                        if (cts.Token.IsCancellationRequested)
                        {
                            break;
                        }
                        Thread.Sleep(1000);
                    }
                }
                else
                {
                    if (!downloaded) Environment.Exit(0); //直接退出
                    // CatchException routes UI-thread exceptions to the ThreadException handler
                    // below, which logs them to err.txt.
                    Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException); //设置UI线程未捕获异常设置
                    Application.ThreadException += Application_ThreadException;
                    AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException; //非UI线程未捕获异常设置
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    Application.Run(new Form1());
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());
                Environment.Exit(0);
            }
        }

        private static void downFile(List<Down> downs, string text)
        {
            // Each finished download calls back here and the next unfinished one starts, so files
            // download strictly in order; with an empty list, updated.txt is written at once. A
            // failed download exits the process inside Down, so updated.txt is never written.
            var next = downs.FirstOrDefault(t => !t.isDown);
            if (next != null)
                next.DownFile(() => downFile(downs, text));
            else
            {
                File.WriteAllText(updatedPath, text);
                cts.Cancel();
            }
        }

        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                File.AppendAllText(String.Format("{0}/err.txt", AppDomain.CurrentDomain.BaseDirectory), String.Format("\r\n---未经处理的异常:{1}---\r\n{0}\r\n", e.ExceptionObject, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
            }
            catch
            {

            }
        }
        static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            //捕获异常信息
            StringBuilder err = new StringBuilder();
            err.AppendFormat("未捕获的异常，{0}\r\n", e.Exception.ToString());
            if (e.Exception.InnerException != null)
                err.AppendFormat("\r\n {0}", e.Exception.InnerException.ToString());
            err.AppendFormat("\r\n {0}", e.Exception.StackTrace);
            try
            {
                File.AppendAllText(String.Format("{0}/err.txt", AppDomain.CurrentDomain.BaseDirectory), String.Format("\r\n---{1}---\r\n{0}\r\n", err.ToString(), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
            }
            catch
            {

            }
        }
    }
}
