/*
 * Tests the installer's parts on the real machine: the full install window, the desktop shortcut
 * writer, zipping and unzipping a folder, downloading a file, and the attribute XML shared with
 * the uninstaller. Most tests work in fresh temp folders from NewFolder. The full install test
 * also writes to the registry, common application data and the desktop, so it needs rights to
 * those places.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Win32;
using Setup;
using Setup.Utility;
using Setup.WinForm;
using Xunit;

namespace VelmeZa.Tests
{
    public class SetupTests
    {
        private static string NewFolder()
        {
            // The trailing separator lets callers append a name with +, and matches the install
            // folder form that Setup's Main builds.
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void SetupSpeedInstallsThePayloadAndRegistersTheProduct()
        {
            // Writes the .NET Framework 4 Full version values under LocalMachine before the
            // install runs; this needs write rights to that hive.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full"))
            {
                key.SetValue("Version", "4.8.04084");
                key.SetValue("Release", 528040);
            }
            string sydeNex = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "SydeNex");
            // The folder name depends on whether the test process is 64-bit (8-byte pointers) or
            // 32-bit; the folder is filled with empty .dll files.
            string cef = Path.Combine(sydeNex, IntPtr.Size == 8 ? "CefSharp86.0.241.0" : "CefSharp89.0.170.0");
            Directory.CreateDirectory(cef);
            for (int i = 0; i < 20; i++)
            {
                File.WriteAllText(Path.Combine(cef, i + ".dll"), "");
            }
            // An earlier install (no restart question) whose settings file exists (coo.exe is not started).
            string option = Path.Combine(sydeNex, "VelmeZa", "Option.dat");
            // In the finally block, only a file this test created is deleted, so a settings file
            // already on the machine survives.
            bool seededOption = !File.Exists(option);
            Directory.CreateDirectory(Path.GetDirectoryName(option));
            if (seededOption)
            {
                File.WriteAllText(option, "");
            }
            string dir = NewFolder();
            try
            {
                // The window runs as Setup's start runs it; a control touched off its thread throws.
                // Mono raises Load while the shown window's handle is still being made, before it
                // records the window's thread, and an Invoke then runs on the caller's thread; so
                // the handle is made before the window is shown.
                Thread window = new Thread(() =>
                {
                    SetupSpeed form = new SetupSpeed(dir, true, false, null);
                    IntPtr handle = form.Handle;
                    System.Windows.Forms.Control.CheckForIllegalCrossThreadCalls = true;
                    System.Windows.Forms.Application.Run(form);
                }) { IsBackground = true };
                // As a background thread, the window cannot keep the test process alive if it
                // hangs; STA is set before Start, as Windows Forms needs.
                window.SetApartmentState(ApartmentState.STA);
                window.Start();
                // Join returns false after two minutes, which fails the test instead of waiting
                // forever.
                Assert.True(window.Join(TimeSpan.FromMinutes(2)), "the install did not finish");
            }
            finally
            {
                if (seededOption)
                {
                    File.Delete(option);
                }
            }

            // Checks the exact set of files in the install folder, sorted ordinally so the order
            // does not depend on culture.
            Assert.Equal(new[] { "GARTALIN.Client.Core.dll", "Newtonsoft.Json.dll", "SoftAttribute.xml", "Uninstall.exe", "VelmeZa.OpenClass.dll", "coo.exe" },
                Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
            Setup.Utility.SoftAttributeXml attributes = new Setup.Utility.SoftAttributeXml(dir + "SoftAttribute.xml");
            Assert.Equal("明振脚本浏览器", attributes.SoftTitle);
            Assert.Equal("3.0", attributes.SoftVersion);
            // A 64-bit test process looks for the uninstall entry under Wow6432Node.
            string uninstallKey = (IntPtr.Size == 8 ? @"SOFTWARE\Wow6432Node" : "SOFTWARE") + @"\Microsoft\Windows\CurrentVersion\Uninstall\VelmeZa";
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(uninstallKey))
            {
                Assert.Equal("明振脚本浏览器", key.GetValue("DisplayName"));
                Assert.Equal("3.0", key.GetValue("DisplayVersion"));
                Assert.Equal(dir + "Uninstall.exe", key.GetValue("UninstallString"));
            }
            string link = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "明振脚本浏览器.lnk");
            // Shortcut stores the target in the default code page, so decoding the whole file that
            // way finds it as plain text.
            Assert.Contains(dir + "VelmeZa.exe", Encoding.Default.GetString(File.ReadAllBytes(link)));
        }

        [Fact]
        public void ShortcutHoldsTargetArgumentsAndWorkingFolder()
        {
            string title = Path.GetRandomFileName();
            Shortcut.CreateDesktopShortcut(@"C:\Program Files\VelmeZa\VelmeZa.exe", "script:demo -n -n", title, @"C:\icons\demo.ico", @"C:\Program Files\VelmeZa\");
            string link = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), title + ".lnk");
            byte[] bytes = File.ReadAllBytes(link);
            // The link is deleted before the asserts, so a failure leaves nothing on the desktop.
            File.Delete(link);
            // The offsets follow the header Shortcut writes: the size at byte 0, the class id at
            // bytes 4 to 19 and the flags at byte 20. With all three optional strings present, the
            // flags are 0xF2.
            Assert.Equal(0x4C, BitConverter.ToInt32(bytes, 0));
            Assert.Equal(new Guid("00021401-0000-0000-C000-000000000046"), new Guid(bytes.Skip(4).Take(16).ToArray()));
            Assert.Equal(0x02 | 0x10 | 0x20 | 0x40 | 0x80, BitConverter.ToInt32(bytes, 20));
            Assert.Contains(@"C:\Program Files\VelmeZa\VelmeZa.exe" + "\0", Encoding.Default.GetString(bytes));
            // StringData starts after the 76 header bytes and a LinkInfo of 28 + 17 + 37 + 1
            // bytes, at byte 159. The UTF-16 text of this path therefore sits at odd offsets, and
            // decoding from both byte 1 and byte 0 covers either alignment.
            string unicode = Encoding.Unicode.GetString(bytes, 1, bytes.Length - 1) + Encoding.Unicode.GetString(bytes);
            Assert.Contains("script:demo -n -n", unicode);
            Assert.Contains(@"C:\Program Files\VelmeZa\", unicode);
            Assert.Contains(@"C:\icons\demo.ico", unicode);
        }

        [Fact]
        public void ZipHandleZipsAFolderAndUnzipsItWithProgress()
        {
            string source = NewFolder() + "App";
            Directory.CreateDirectory(Path.Combine(source, "sub"));
            File.WriteAllBytes(Path.Combine(source, "a.bin"), Enumerable.Range(0, 10000).Select(i => (byte)(i * 7)).ToArray());
            File.WriteAllText(Path.Combine(source, "sub", "b.txt"), "b");
            string zip = NewFolder() + "app.zip";
            // The archive is made from the App folder itself. After UnZip, the files sit under
            // target\App, so the top folder name is kept.
            Assert.True(new ZipHandle().Zip(source, zip, 6));

            string target = NewFolder();
            ZipHandle handle = new ZipHandle();
            List<ZipHandle.UnZipProcessEvent> progress = new List<ZipHandle.UnZipProcessEvent>();
            handle.UnZipProcess += (s, e) => progress.Add(e);
            handle.UnZip(zip, target);
            Assert.Equal(File.ReadAllBytes(Path.Combine(source, "a.bin")), File.ReadAllBytes(Path.Combine(target, "App", "a.bin")));
            Assert.Equal("b", File.ReadAllText(Path.Combine(target, "App", "sub", "b.txt")));
            Assert.NotEmpty(progress);
            // Every progress event reports the archive file's byte size as its total.
            Assert.All(progress, e => Assert.Equal(new FileInfo(zip).Length, e.TotalLength));
        }

        [Fact]
        public void UnZipSkipsEntriesOutsideTheFolderAndIgnoresAMissingArchive()
        {
            string zip = NewFolder() + "evil.zip";
            // The archive is written directly with SharpZipLib, because one entry name climbs out
            // of the folder with ../.
            using (ZipOutputStream stream = new ZipOutputStream(File.Create(zip)))
            {
                foreach (string name in new[] { "../evil.txt", "good.txt" })
                {
                    stream.PutNextEntry(new ZipEntry(name));
                    stream.Write(new byte[] { 1 }, 0, 1);
                }
            }
            string parent = NewFolder();
            string target = Path.Combine(parent, "out");
            new ZipHandle().UnZip(zip, target);
            Assert.True(File.Exists(Path.Combine(target, "good.txt")));
            // Only the ordinary entry is extracted; nothing appears beside the target folder.
            Assert.False(File.Exists(Path.Combine(parent, "evil.txt")));

            string missingTarget = Path.Combine(parent, "none");
            // A missing archive neither throws nor creates the target folder.
            new ZipHandle().UnZip(Path.Combine(parent, "missing.zip"), missingTarget);
            Assert.False(Directory.Exists(missingTarget));
        }

        [Fact]
        public void DownFileWritesTheResponseAndReportsProgressToTheTotal()
        {
            byte[] body = Enumerable.Range(0, 10000).Select(i => (byte)i).ToArray();
            // Picks a port from 20000 to 59999 for the one-off listener.
            int port = new Random().Next(20000, 60000);
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            // The listener answers a single request and declares its length, so TotalDownLength
            // should equal the body size.
            ThreadPool.QueueUserWorkItem(_ =>
            {
                HttpListenerContext context = listener.GetContext();
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            });
            string file = NewFolder() + "down.bin";
            HttpWeb web = new HttpWeb();
            List<HttpWeb.DownSpeedHandleEventArgs> progress = new List<HttpWeb.DownSpeedHandleEventArgs>();
            web.DownSpeedHandle += (s, e) => progress.Add(e);
            // A 4096-byte buffer splits the 10000 bytes into at least three reads; only the last
            // event is checked.
            web.DownFile("http://127.0.0.1:" + port + "/NetSetup.exe", file, 0x1000, SecurityProtocolType.Tls);
            listener.Stop();
            Assert.Equal(body, File.ReadAllBytes(file));
            Assert.Equal(body.Length, progress.Last().AlreadyDownLength);
            Assert.Equal(body.Length, progress.Last().TotalDownLength);
        }

        [Fact]
        public void SoftAttributeXmlWritesANewFileAndUpdatesAnExistingOne()
        {
            string file = NewFolder() + "SoftAttribute.xml";
            // Setup's writer creates the file; a second instance loads it and rewrites it with a
            // new version. The uninstaller's own reader must then see both the new and the kept
            // values.
            new Setup.Utility.SoftAttributeXml(file) { OfficialWeb = "w", SoftTitle = "t", SoftName = "n", SoftVersion = "3.0", SoftGuid = "g" }.SaveUpdateXml();
            Setup.Utility.SoftAttributeXml saved = new Setup.Utility.SoftAttributeXml(file);
            saved.SoftVersion = "3.1";
            saved.SaveUpdateXml();
            Uninstall.SoftAttributeXml read = new Uninstall.SoftAttributeXml(file);
            Assert.Equal("3.1", read.SoftVersion);
            Assert.Equal("t", read.SoftTitle);
            Assert.Equal("g", read.SoftGuid);
        }
    }
}
