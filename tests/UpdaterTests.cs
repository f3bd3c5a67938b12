using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

namespace RaldaTec.Tests
{
    public class UpdaterTests
    {
        /// <summary>
        /// Four levels above the test output folder, where src and stubs sit.
        /// </summary>
        static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));
        static readonly byte[] OldTuskony = { 1, 2, 3 };

        // Runs the updater in a fresh folder holding an old Tuskony.exe, against a listener that answers once with status and body.
        static (string output, string dir) RunUpdater(int status, byte[] body)
        {
            // Port 0 lets the system pick a free port; the listener is stopped so HttpListener can
            // bind it.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            var port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            // Answers only the first request; a second one would wait unanswered.
            Task.Run(() =>
            {
                var context = listener.GetContext();
                context.Response.StatusCode = status;
                context.Response.OutputStream.Write(body);
                context.Response.Close();
            });
            var dir = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllBytes(Path.Combine(dir, "Tuskony.exe"), OldTuskony);
            var start = new ProcessStartInfo("mono", Path.Combine(Root, "src/bin/Debug/net48/Updater.exe"))
            {
                WorkingDirectory = dir,
                RedirectStandardOutput = true,
            };
            // Points the updater's download at the local listener.
            start.Environment["TuskonyEXEURL"] = $"http://127.0.0.1:{port}/Tuskony.exe";
            using var updater = Process.Start(start);
            // A failed update waits on its message box, so reading stops at its line.
            var output = "";
            for (string line; !output.Contains("Update failed") && (line = updater.StandardOutput.ReadLine()) != null;)
                output += line + "\n";
            // The updater may still be running, so it is killed before the folder is checked.
            updater.Kill();
            updater.WaitForExit();
            listener.Stop();
            return (output, dir);
        }

        [Fact]
        public void UpdatesAndStartsTuskony()
        {
            var newTuskony = File.ReadAllBytes(Path.Combine(Root, "stubs/Tuskony/bin/Debug/net48/Tuskony.exe"));
            var (output, dir) = RunUpdater(200, newTuskony);
            Assert.Equal(newTuskony, File.ReadAllBytes(Path.Combine(dir, "Tuskony.exe")));
            // A leftover temporary file counts as a failure.
            Assert.False(File.Exists(Path.Combine(dir, "Tuskony_tmp.exe")));
            Assert.Contains("Tuskony started", output);
        }

        [Fact]
        public void FailedDownloadKeepsOldTuskony()
        {
            var (output, dir) = RunUpdater(404, new byte[0]);
            Assert.Equal(OldTuskony, File.ReadAllBytes(Path.Combine(dir, "Tuskony.exe")));
            Assert.DoesNotContain("Loading Tuskony.exe", output);
            Assert.Contains("Update failed: The remote server returned an error: (404)", output);
        }
    }
}
