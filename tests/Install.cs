/*
 * Builds the fixture every test uses: the constructor copies the built updater into app/camera and
 * stubs/HHM.exe into app, Serve publishes release 2.0 and starts the server, and Downloaded fakes
 * what a finished download leaves. Start, Run and Click then drive the updater. Write and Read
 * take paths relative to the temp folder, so app/ and releases/ share one root. The port is picked
 * once in the constructor and used by both the server's --urls and the updater's http_proxy, so
 * server and updater must come from the same instance. Dispose stops the server and removes the
 * whole folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace 软件更新.Tests
{
    // A fresh install folder in a temp folder, laid out as stubs/start lays out app/, and the built updater
    // run in it as the start command runs it: under Mono, with MONO_IOMAP=all and http_proxy pointing at
    // the stand-in update server on a free loopback port.
    public sealed class Install : IDisposable
    {
        /// <summary>
        /// Four levels above the test output folder, the folder from which src/bin/Debug/net48 and
        /// stubs are found.
        /// </summary>
        static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));
        public const string Notes = "2.0 版本更新";
        /// <summary>
        /// A new GUID per instance keeps each test's folder apart from the others.
        /// </summary>
        readonly string temp = Path.Combine(Path.GetTempPath(), "updater-" + Guid.NewGuid().ToString("N"));
        readonly int port;
        Process server;

        public Install()
        {
            Directory.CreateDirectory(Path.Combine(App, "camera", "update"));
            foreach (var f in Directory.GetFiles(Path.Combine(Root, "src/bin/Debug/net48")))
                File.Copy(f, Path.Combine(App, "camera", Path.GetFileName(f)));
            File.Copy(Path.Combine(Root, "stubs/HHM.exe"), Path.Combine(App, "HHM.exe"));
            Write("app/readme.txt", "readme 1.0");
            Write("app/data/config.txt", "config 1.0");
            // Binding port 0 lets the system pick a free loopback port; the listener is stopped at
            // once so the server can bind that port later.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
        }

        public string App { get { return Path.Combine(temp, "app"); } }

        public string Update { get { return Path.Combine(App, "camera", "update"); } }

        public void Write(string name, string text)
        {
            var file = Path.Combine(temp, name);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, text);
        }

        public string Read(string name)
        {
            var file = Path.Combine(temp, name);
            // Null for a missing file lets tests assert that a file was never written or has been
            // removed.
            return File.Exists(file) ? File.ReadAllText(file) : null;
        }

        // Release 2.0 for the stand-in server, and the server started over it.
        public void Serve()
        {
            Write("releases/2.0/readme.txt", "readme 2.0");
            Write("releases/2.0/data/config.txt", "config 2.0");
            // The server names a release by its folder 2.0 and reads its notes from 2.0.txt beside
            // that folder.
            Write("releases/2.0.txt", Notes);
            server = Process.Start(new ProcessStartInfo("dotnet", string.Format(
                "\"{0}/stubs/UpdateServer/bin/Debug/net10.0/UpdateServer.dll\" --urls http://127.0.0.1:{1} --releases \"{2}/releases\"", Root, port, temp))
            { UseShellExecute = false, RedirectStandardOutput = true });
            // Retries a TCP connect until the server accepts, so the updater is not started before
            // the server listens.
            WaitFor(() => { try { new TcpClient("127.0.0.1", port).Close(); return true; } catch (SocketException) { return false; } });
        }

        // The downloads of release 2.0 with their manifest and notes, as the background job leaves them.
        public void Downloaded(string dir)
        {
            Write("app/camera/update/readme.txt", "readme 2.0");
            Write("app/camera/update/config.txt", "config 2.0");
            // dir goes into config.txt's dir attribute as given, for example \data to land in
            // app/data, or a path that leaves app.
            Write("app/camera/update/update.txt", "<update><version>2.0</version><text>" + Notes
                + "</text><file name=\"readme.txt\" dir=\"\"/><file name=\"config.txt\" dir=\"" + dir + "\"/></update>");
            Write("app/camera/update/updated.txt", Notes);
        }

        public Process Start(string args)
        {
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(App, "camera", "软件更新.exe") + "\" " + args) { UseShellExecute = false };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            // Mono sends the updater's HTTP requests through http_proxy, so this port's server
            // answers whatever host the updater names; with no server there, requests fail.
            start.EnvironmentVariables["http_proxy"] = "http://127.0.0.1:" + port;
            return Process.Start(start);
        }

        public void Run(string args)
        {
            using (var updater = Start(args))
                Assert.True(updater.WaitForExit(30000), "the updater did not exit");
        }

        // Clicks at a point of the update window: the visible window of 300×430 (Mono mangles its title).
        public static void Click(int x, int y)
        {
            Match window = null;
            // An empty name pattern matches every visible window; the shell-format geometry of
            // each is scanned for the one sized 300×430, and its top-left corner is kept.
            WaitFor(() => (window = Regex.Match(Xdotool("search --onlyvisible --name \"\" getwindowgeometry --shell %@"),
                @"X=(\d+)\nY=(\d+)\nWIDTH=300\nHEIGHT=430")).Success);
            Thread.Sleep(500);
            // Offsets are added to the window's corner: a corner at 100,50 with (218, 395) clicks
            // at 318,445.
            Xdotool(string.Format("mousemove {0} {1} click 1", int.Parse(window.Groups[1].Value) + x, int.Parse(window.Groups[2].Value) + y));
        }

        public static string Xdotool(string args)
        {
            using (var xdotool = Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                var output = xdotool.StandardOutput.ReadToEnd();
                xdotool.WaitForExit();
                return output;
            }
        }

        public static void WaitFor(Func<bool> done)
        {
            // Up to 150 checks 200 ms apart, about 30 seconds, then one final check decides
            // between pass and timeout.
            for (var i = 0; i < 150 && !done(); i++)
                Thread.Sleep(200);
            Assert.True(done(), "timed out");
        }

        public void Dispose()
        {
            // server is null when Serve was never called.
            if (server != null) server.Kill();
            Directory.Delete(temp, true);
        }
    }
}
