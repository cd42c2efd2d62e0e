/*
 * Runs a Python script from the nearest ancestor folder that holds stubs, reads the port it prints
 * first, and kills it on Dispose.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace VelmeZa.Tests
{
    /// <summary>Starts one of the stand-ins in stubs/ on a free port of 127.0.0.1, and stops it.</summary>
    public sealed class Stub : IDisposable
    {
        private readonly Process process;

        public Stub(string script, string dataFile)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Climbs from the test binary folder one parent at a time until a stubs folder
            // appears.
            while (!Directory.Exists(Path.Combine(dir, "stubs")))
            {
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            }
            process = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(dir, "stubs", script) + "\" 0 \"" + dataFile + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            Port = int.Parse(process.StandardOutput.ReadLine().Split(':')[1]);
        }

        public int Port { get; }

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
        }
    }
}
