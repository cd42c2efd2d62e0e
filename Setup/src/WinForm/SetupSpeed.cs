/*
 * Runs a borderless installer window that, once loaded, does the whole install on a worker thread
 * and posts every status line and progress value back to the form through Invoke. The worker
 * installs the .NET Framework if the registry checks fail, then fetches and unpacks a CefSharp
 * build and its Visual C++ redistributable when their folder looks incomplete, and then extracts
 * the embedded application package into the setup path. After that it creates desktop shortcuts,
 * writes an Uninstall registry entry and an attribute XML, and then offers a reboot or starts the
 * app. The fields sValue and totalNum split the 0–100 progress bar between these stages, so the
 * stage order fixes how progress is shown.
 */
using Microsoft.Win32;
using Setup.Properties;
using Setup.Utility;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

namespace Setup.WinForm
{
    public class SetupSpeed: Form
    {
        /// <summary>
        /// Turned off when the shared data folder under CommonApplicationData already exists; only
        /// a first setup offers the reboot prompt.
        /// </summary>
        private bool IsFirstSetup = true;
        private bool IsSendDesktop;
        private bool IsStartApp;
        private ScriptInfo SI;
        /// <summary>
        /// File names are appended directly to this path, as in SetupPath + "NetSetup.exe", so
        /// callers must pass it with a trailing backslash.
        /// </summary>
        private string SetupPath = "";
        private const int WM_NCLBUTTONDOWN = 161;
        private const int HTCAPTION = 2;
        /// <summary>
        /// Worker thread that runs the install, so the UI thread stays free to repaint and answer
        /// Invoke calls.
        /// </summary>
        private Thread THR;
        /// <summary>
        /// Progress percentage already used by finished stages; each download or unzip handler
        /// draws its own share on top of it.
        /// </summary>
        private int sValue;
        /// <summary>
        /// Share of the 100 percent left for the package extraction, reduced by each stage that
        /// actually ran.
        /// </summary>
        private int totalNum = 100;
        private IContainer components;
        private Panel panel2;
        private Label label2;
        private ProgressBar progressBar1;
        private Label label1;
        private Label label3;
        private Label label4;
        private EventLog eventLog1;

        /// <summary>
        /// Creates the target directory before the designer code runs, so the later file writes and
        /// extraction have somewhere to land.
        /// </summary>
        public SetupSpeed(string setuppath, bool issenddesktop, bool isstartapp, ScriptInfo si)
        {
            SetupPath = setuppath;
            IsStartApp = isstartapp;
            IsSendDesktop = issenddesktop;
            SI = si;
            if (!Directory.Exists(SetupPath))
            {
                Directory.CreateDirectory(SetupPath);
            }
            InitializeComponent();
        }

        [DllImport("user32.dll", EntryPoint="SendMessageA")]
        private static extern int SendMessage(int hwnd, int wMsg, int wParam, int lParam);

        [DllImport("user32.dll", EntryPoint="ReleaseCapture")]
        private static extern int ReleaseCapture();


        [DllImport("msi.dll", CharSet=CharSet.Unicode)]
        private static extern int MsiQueryProductStateW(string product);

        /// <summary>
        /// label2 has no window frame to drag, so this drops the mouse capture and tells the window
        /// the button went down on its caption, which lets Windows move the form while the mouse is
        /// dragged.
        /// </summary>
        private void label2_MouseDown(object sender, MouseEventArgs e)
        {
            ReleaseCapture();
            SendMessage((int) Handle, WM_NCLBUTTONDOWN, HTCAPTION, 0);
        }

        /// <summary>
        /// All work runs on THR; every label and progress update is marshalled through Invoke,
        /// because WinForms controls may only be touched on the thread that created them.
        /// </summary>
        private void SetupSpeed_Load(object sender, EventArgs e)
        {
            this.THR = new Thread(delegate () {
                try
                {
                    this.Invoke(new Action(() => this.progressBar1.Maximum = 100));
                    string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                    if (Directory.Exists(folderPath + @"\SydeNex\VelmeZa"))
                    {
                        this.IsFirstSetup = false;
                    }
                    // The install is needed if no registered version is above "4.0" or if the v4
                    // Full Release value is below the threshold.
                    if (!SetupSpeed.GetDotNetVersion("4.0") || !SetupSpeed.GetDotNetRelease(394806))
                    {
                        this.Invoke(new Action(() => this.label3.Text = this.label3.Text.Insert(0, "下载.net4.6.2" + "\r\n")));
                        HttpWeb web = new HttpWeb();
                        web.DownSpeedHandle += new EventHandler<HttpWeb.DownSpeedHandleEventArgs>(this.HW_FrameworkDown_DownSpeedHandle);
                        web.DownFile("https://download.microsoft.com/download/F/9/4/F942F07D-F26F-4F30-B4E3-EBD54FABA377/NDP462-KB3151800-x86-x64-AllOS-ENU.exe", this.SetupPath + "NetSetup.exe", 4096, SecurityProtocolType.Tls12);
                        this.Invoke(new Action(() => this.label3.Text = this.label3.Text.Insert(0, "安装.net4.6.2(可能需要等待10几分钟)" + "\r\n")));
                        Process process = new Process();
                        process.StartInfo.FileName = this.SetupPath + "NetSetup.exe";
                        process.StartInfo.Arguments = "/q /norestart";
                        process.Start();
                        while (!process.HasExited)
                        {
                            Thread.Sleep(1000);
                        }
                        // 3010 is the Windows Installer code for success with a reboot required,
                        // so it is accepted along with 0.
                        if (process.ExitCode != 0 && process.ExitCode != 3010)
                        {
                            throw new Exception("安装.net4.6.2失败：" + process.ExitCode);
                        }
                        // Example: after the framework stage sValue is 40 and totalNum is 60, so
                        // the later extraction fills the bar from 40 to 100.
                        this.sValue = 40;
                        this.totalNum -= 40;
                    }
                    string cefName = "CefSharp89.0.170.0";
                    string vcRedistName = "vc_redist.x86";
                    // PlatformRunMode reflects the bitness of this process, and it picks which
                    // CefSharp build and which redistributable are fetched.
                    if (this.PlatformRunMode == 64)
                    {
                        cefName = "CefSharp86.0.241.0";
                        vcRedistName = "vc_redist.x64";
                    }
                    // Removes any SQLite native DLLs from the setup folder before the package is
                    // extracted into it.
                    this.DeleteSqliteSurplusFile();
                    // The runtime is treated as missing when its folder is absent or holds fewer
                    // than 20 files, so a partly extracted folder is fetched again.
                    if (!Directory.Exists(folderPath + @"\SydeNex\" + cefName) || (Directory.GetFiles(folderPath + @"\SydeNex\" + cefName).Length < 20))
                    {
                        this.Invoke(new Action(() => this.label3.Text = this.label3.Text.Insert(0, "下载" + cefName + "\r\n")));
                        if (!Directory.Exists(folderPath + @"\SydeNex\" + cefName))
                        {
                            Directory.CreateDirectory(folderPath + @"\SydeNex\" + cefName);
                        }
                        HttpWeb cefWeb = new HttpWeb();
                        cefWeb.DownSpeedHandle += new EventHandler<HttpWeb.DownSpeedHandleEventArgs>(this.HW_CefDown_DownSpeedHandle);
                        string cefZipFile = folderPath + @"\SydeNex\" + cefName + @"\" + cefName + ".zip";
                        cefWeb.DownFile("https://downloads.example/" + cefName + ".zip", cefZipFile, 4096, SecurityProtocolType.Tls12);
                        this.Invoke(new Action(() => this.label3.Text = this.label3.Text.Insert(0, "释放" + cefName + "\r\n")));
                        new ZipHandle().UnZip(cefZipFile, folderPath + @"\SydeNex\" + cefName);
                        this.Invoke(new Action(() => this.label3.Text = this.label3.Text.Insert(0, "安装" + vcRedistName + "\r\n")));
                        Process vcRedistProcess = new Process();
                        // The redistributable is run from inside the extracted CefSharp folder, so
                        // the zip is expected to contain it. Its exit code is not checked.
                        vcRedistProcess.StartInfo.FileName = folderPath + @"\SydeNex\" + cefName + @"\" + vcRedistName + ".exe";
                        vcRedistProcess.StartInfo.Arguments = "/q /norestart";
                        vcRedistProcess.Start();
                        while (!vcRedistProcess.HasExited)
                        {
                            Thread.Sleep(1000);
                        }
                        // Example: with no framework stage, sValue goes from 0 to 90 and totalNum
                        // from 100 to 10. After a framework stage it goes from 40 to 90 and from
                        // 60 to 10. Either way extraction then fills the last 10 percent.
                        if (this.sValue == 0)
                        {
                            this.totalNum -= 90;
                            this.sValue += 90;
                        }
                        else
                        {
                            this.totalNum -= 50;
                            this.sValue += 50;
                        }
                    }
                    this.Invoke(new Action(() => this.label3.Text = this.label3.Text.Insert(0, "释放VelmeZa" + "\r\n")));
                    // The application package is an embedded resource, written to disk first
                    // because ZipHandle extracts from a file path.
                    File.WriteAllBytes(this.SetupPath + "VelmeZa3.0.zip", Resources.SC);
                    ZipHandle handle = new ZipHandle();
                    handle.UnZipProcess += new EventHandler<ZipHandle.UnZipProcessEvent>(this.GALNENEXUnZip_UnZipProcess);
                    handle.UnZip(this.SetupPath + "VelmeZa3.0.zip", this.SetupPath);
                    // The helper runs only when the options file is missing, and only when the
                    // executable name has at least 6 characters, at least one uppercase letter or
                    // digit, does not contain "mzbsetup" in any case, and does not contain "S-".
                    // Example: "AB12CD.exe" gives "AB12CD", so it runs, while "setup.exe" gives
                    // "setup", which is too short.
                    if (!File.Exists(folderPath + "\\SydeNex\\" + SetupConfig.SoftName + @"\Option.dat"))
                    {
                        string softName = Path.GetFileName(Application.ExecutablePath).Replace(".exe", "");
                        if (((softName.Length >= 6) && new Regex("[A-Z0-9]+").IsMatch(softName)) && (!softName.ToLower().Contains("mzbsetup") && !softName.Contains("S-")))
                        {
                            Process.Start(this.SetupPath + @"\coo.exe", SetupConfig.OfficialWeb + @"/script?AgentCode=" + softName + " \"" + folderPath + "\\SydeNex\\" + SetupConfig.SoftName + @"\Option.dat" + "\"");
                        }
                    }
                    if (this.IsSendDesktop)
                    {
                        Shortcut.CreateDesktopShortcut(this.SetupPath + SetupConfig.SoftName + ".exe", SetupConfig.SoftTitle, null, this.SetupPath);
                        // With script info present, a second shortcut is made. Its icon is
                        // downloaded, converted through ConvertToIcon, saved under ScriptIcon, and
                        // the shortcut passes the script name as an argument.
                        if (this.SI != null)
                        {
                            Image image = Image.FromStream(new MemoryStream(new HttpWeb().GET(this.SI.ScriptIcon, "utf-8", null, null, true, true, null, "Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 5.1; 360SE)", SecurityProtocolType.Tls12).ResponseByte));
                            Icon icon = ConvertToIcon(image, false);
                            if (!Directory.Exists(this.SetupPath + @"\ScriptIcon"))
                            {
                                Directory.CreateDirectory(this.SetupPath + @"\ScriptIcon");
                            }
                            string fileName = this.SetupPath + @"\ScriptIcon\" + this.SI.ScriptName + ".ico";
                            using (FileStream stream = new FileStream(fileName, FileMode.Create))
                            {
                                icon.Save(stream);
                            }
                            Shortcut.CreateDesktopShortcut(this.SetupPath + SetupConfig.SoftName + ".exe", "script:" + this.SI.ScriptName + " -n -n", this.SI.ScriptTitle, fileName, this.SetupPath);
                        }
                    }
                    this.WriteRegedit();
                    this.Invoke(new Action(() =>
                    {
                        this.label1.Text = "安装进度：100.00%";
                        this.progressBar1.Value = 100;
                    }));
                    new SoftAttributeXml(this.SetupPath + @"\SoftAttribute.xml") { OfficialWeb = SetupConfig.OfficialWeb, SoftTitle = SetupConfig.SoftTitle, SoftName = SetupConfig.SoftName, SoftVersion = SetupConfig.SoftVersion, SoftGuid = "00000000-0000-0000-0000-000000000000" }.SaveUpdateXml();
                    this.Invoke(new Action(() => this.label3.Text = this.label3.Text.Insert(0, "安装完成" + "\r\n")));
                    File.Delete(this.SetupPath + "VelmeZa3.0.zip");
                    // If the user declines the reboot, or this is not a first setup, control falls
                    // to the IsStartApp branch. Declining a reboot can therefore still start the
                    // app.
                    if (this.IsFirstSetup && MessageBox.Show("安装已完成，计算机需要重新启动，是否重启计算机？", "询问", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        this.Exec("shutdown -r -f -t 0");
                    }
                    else if (this.IsStartApp)
                    {
                        // Any failure to start the app is ignored, so the form still closes
                        // normally.
                        try
                        {
                            Process appProcess = new Process();
                            if (this.SI != null)
                            {
                                appProcess.StartInfo.FileName = Path.Combine(this.SetupPath, SetupConfig.SoftName + ".exe");
                                appProcess.StartInfo.Arguments = "script:" + this.SI.ScriptName + " -n -n";
                            }
                            else
                            {
                                appProcess.StartInfo.FileName = Path.Combine(this.SetupPath, SetupConfig.SoftName + ".exe");
                            }
                            appProcess.StartInfo.WorkingDirectory = this.SetupPath;
                            appProcess.Start();
                        }
                        catch
                        {
                        }
                    }
                    this.Invoke(new Action(this.Close));
                }
                catch (Exception exception)
                {
                    MessageBox.Show("安装失败：" + exception.ToString(), "错误", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    Process.Start(SetupConfig.OfficialWeb + "?setuperror=" + this.UrlEncode(exception.Message));
                    this.Invoke(new Action(this.Close));
                }
            });
            this.THR.Start();
        }

        /// <summary>
        /// Matching is done on the full path with Contains, and only files at the top level of
        /// SetupPath are checked.
        /// </summary>
        public void DeleteSqliteSurplusFile()
        {
            if (Directory.Exists(this.SetupPath))
            {
                string[] files = Directory.GetFiles(this.SetupPath);
                if ((files != null) && (files.Length != 0))
                {
                    foreach (string str in files)
                    {
                        if (str.Contains("SQLite.Interop.dll") || str.Contains("sqlite3.dll"))
                        {
                            File.Delete(str);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Based on IntPtr.Size, so a 32-bit process on 64-bit Windows still reports 32.
        /// </summary>
        public virtual int PlatformRunMode
        {
            get
            {
                if (IntPtr.Size == 8)
                {
                    return 64;
                }
                return 32;
            }
        }

        /// <summary>
        /// Sends the command to a hidden cmd.exe through redirected stdin. The appended "&amp;exit"
        /// makes the shell quit after the command, because otherwise WaitForExit would block on a
        /// shell waiting for more input. Errors are ignored.
        /// </summary>
        public void Exec(string str)
        {
            try
            {
                using (Process process = new Process())
                {
                    process.StartInfo.FileName = "cmd.exe";
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.RedirectStandardInput = true;
                    process.StartInfo.RedirectStandardOutput = true;
                    process.StartInfo.RedirectStandardError = true;
                    process.StartInfo.CreateNoWindow = true;
                    process.Start();
                    process.StandardInput.WriteLine(str + "&exit");
                    process.StandardInput.AutoFlush = true;
                    process.WaitForExit();
                    process.Close();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// A 64-bit process writes under Wow6432Node. The values are the standard Uninstall fields
        /// that Windows reads to list and remove installed programs, and writing under LocalMachine
        /// needs administrative rights.
        /// </summary>
        private void WriteRegedit()
        {
            string subkey = "";
            if (IntPtr.Size == 8)
            {
                subkey = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\" + SetupConfig.SoftName;
            }
            else
            {
                subkey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + SetupConfig.SoftName;
            }
            RegeditHelper helper = new RegeditHelper(subkey, RegDomain.LocalMachine);
            if (!helper.IsSubKeyExist())
            {
                helper.CreateSubKey();
            }
            helper.WriteRegeditKey("DisplayIcon", this.SetupPath + SetupConfig.SoftName + ".exe");
            helper.WriteRegeditKey("DisplayName", SetupConfig.SoftTitle);
            helper.WriteRegeditKey("DisplayVersion", SetupConfig.SoftVersion);
            helper.WriteRegeditKey("Publisher", SetupConfig.SoftTitle);
            helper.WriteRegeditKey("UninstallString", this.SetupPath + "Uninstall.exe");
            helper.WriteRegeditKey("URLInfoAbout", SetupConfig.OfficialWeb);
        }

        /// <summary>
        /// Every UTF-8 byte is percent-encoded, including letters and digits. Example: "A é"
        /// becomes "%41%20%c3%a9".
        /// </summary>
        public string UrlEncode(string str)
        {
            StringBuilder encoded = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(str))
            {
                encoded.Append("%" + b.ToString("x2"));
            }
            return encoded.ToString();
        }

        /// <summary>
        /// Maps CefSharp download progress onto a 50-point slice above sValue. Example: with sValue
        /// 40 and half the bytes received, the bar shows 65.00%.
        /// </summary>
        private void HW_CefDown_DownSpeedHandle(object sender, HttpWeb.DownSpeedHandleEventArgs e)
        {
            double num = (double) e.AlreadyDownLength / e.TotalDownLength * 50.0;
            this.Invoke(new Action(() =>
            {
                this.label1.Text = "安装进度：" + (this.sValue + num).ToString("0.00") + "%";
                this.progressBar1.Value = this.sValue + ((int) num);
            }));
        }

        /// <summary>
        /// Spreads extraction over the remaining totalNum points. Example: with sValue 90, totalNum
        /// 10 and 30% unzipped, the bar shows 93.00%.
        /// </summary>
        private void GALNENEXUnZip_UnZipProcess(object sender, ZipHandle.UnZipProcessEvent e)
        {
            double num = (double) e.UnZipLength / e.TotalLength * this.totalNum;
            this.Invoke(new Action(() =>
            {
                this.label1.Text = "安装进度：" + (this.sValue + num).ToString("0.00") + "%";
                this.progressBar1.Value = this.sValue + ((int) num);
            }));
        }

        /// <summary>
        /// Maps framework download progress onto 0–40, since sValue is still 0 at this stage.
        /// </summary>
        private void HW_FrameworkDown_DownSpeedHandle(object sender, HttpWeb.DownSpeedHandleEventArgs e)
        {
            double num = (double) e.AlreadyDownLength / e.TotalDownLength * 40.0;
            this.Invoke(new Action(() =>
            {
                this.label1.Text = "安装进度：" + (this.sValue + num).ToString("0.00") + "%";
                this.progressBar1.Value = this.sValue + ((int) num);
            }));
        }

        /// <summary>
        /// Returns false when the v4 Full key or its Release value is missing. Otherwise it reports
        /// whether the stored DWORD is at least the given release number.
        /// </summary>
        private static bool GetDotNetRelease(int release)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\"))
            {
                if ((key != null) && (key.GetValue("Release") != null))
                {
                    return (((int) key.GetValue("Release")) >= release);
                }
                return false;
            }
        }

        /// <summary>
        /// Walks each "v*" subkey of the NDP key and reads its Version value. If that is empty, as
        /// under v4, it reads Version from each child key such as Full or Client instead. It keeps
        /// the largest value by string comparison and returns true only if that value sorts
        /// strictly after the argument, so "4.8.04084" against "4.0" gives true. The NDP key is
        /// assumed to exist.
        /// </summary>
        private static bool GetDotNetVersion(string version)
        {
            string newest = "0";
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\"))
            {
                foreach (string versionName in key.GetSubKeyNames())
                {
                    if (versionName.StartsWith("v"))
                    {
                        using (RegistryKey versionKey = key.OpenSubKey(versionName))
                        {
                            string found = (string) versionKey.GetValue("Version", "");
                            if (string.Compare(found, newest) > 0)
                            {
                                newest = found;
                            }
                            if (found == "")
                            {
                                foreach (string childName in versionKey.GetSubKeyNames())
                                {
                                    using (RegistryKey childKey = versionKey.OpenSubKey(childName))
                                    {
                                        found = (string) childKey.GetValue("Version", "");
                                    }
                                    if (string.Compare(found, newest) > 0)
                                    {
                                        newest = found;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return (string.Compare(newest, version) > 0);
        }

        /// <summary>
        /// Builds a single-image ICO in memory that wraps PNG data: a 6-byte header (reserved, type
        /// 1, count 1), then one 16-byte directory entry, then the PNG bytes at offset 22 (6 + 16).
        /// Width and height take one byte each, so 256 is written as 0, which ICO reads as 256. Any
        /// exception, including the null-image one, returns null.
        /// </summary>
        public static Icon ConvertToIcon(Image image, bool nullTonull = false)
        {
            try
            {
                if (image == null)
                {
                    if (nullTonull)
                    {
                        return null;
                    }
                    throw new ArgumentNullException("image");
                }
                using (MemoryStream pngStream = new MemoryStream())
                {
                    using (MemoryStream iconStream = new MemoryStream())
                    {
                        image.Save(pngStream, ImageFormat.Png);
                        using (BinaryWriter writer = new BinaryWriter(iconStream))
                        {
                            writer.Write((short) 0);
                            writer.Write((short) 1);
                            writer.Write((short) 1);
                            writer.Write((byte) image.Width);
                            writer.Write((byte) image.Height);
                            writer.Write((byte) 0);
                            writer.Write((byte) 0);
                            writer.Write((short) 0);
                            writer.Write((short) 0x20);
                            writer.Write((int) pngStream.Length);
                            writer.Write(0x16);
                            writer.Write(pngStream.ToArray());
                            writer.Flush();
                            writer.Seek(0, SeekOrigin.Begin);
                            return new Icon(iconStream);
                        }
                    }
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Standard designer disposal of the component container before the base form cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if ((disposing && (this.components != null)))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: a filled panel holds the caption label (also the drag handle), the
        /// percentage label, the progress bar, the status log label (newest lines are inserted at
        /// the top) and a warning label. Load is wired to SetupSpeed_Load, which starts the
        /// install.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SetupSpeed));
            this.panel2 = new Panel();
            this.label4 = new Label();
            this.label3 = new Label();
            this.label2 = new Label();
            this.progressBar1 = new ProgressBar();
            this.label1 = new Label();
            this.eventLog1 = new EventLog();
            this.panel2.SuspendLayout();
            this.eventLog1.BeginInit();
            base.SuspendLayout();
            this.panel2.BackColor = Color.FromArgb(0xe0, 0xe0, 0xe0);
            this.panel2.Controls.Add(this.label4);
            this.panel2.Controls.Add(this.label3);
            this.panel2.Controls.Add(this.label2);
            this.panel2.Controls.Add(this.progressBar1);
            this.panel2.Controls.Add(this.label1);
            this.panel2.Dock = DockStyle.Fill;
            this.panel2.Location = new Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new Size(0x21d, 0x182);
            this.panel2.TabIndex = 7;
            this.label4.BackColor = Color.Transparent;
            this.label4.Font = new Font("微软雅黑", 9f, FontStyle.Bold, GraphicsUnit.Point, 0x86);
            this.label4.ForeColor = Color.Red;
            this.label4.Image = (Image) resources.GetObject("label4.Image");
            this.label4.ImageAlign = ContentAlignment.MiddleLeft;
            this.label4.Location = new Point(0x2b, 0x152);
            this.label4.Name = "label4";
            this.label4.Size = new Size(0x1dd, 0x1f);
            this.label4.TabIndex = 8;
            this.label4.Text = "安装途中如果遇到拦截提示，请允许通过，否则安装完成后无法正常运行软件！";
            this.label4.TextAlign = ContentAlignment.MiddleCenter;
            this.label3.BorderStyle = BorderStyle.FixedSingle;
            this.label3.Font = new Font("微软雅黑", 9f, FontStyle.Regular, GraphicsUnit.Point, 0x86);
            this.label3.ForeColor = Color.FromArgb(0x40, 0x40, 0x40);
            this.label3.Location = new Point(0x15, 0x88);
            this.label3.Name = "label3";
            this.label3.Size = new Size(0x1f3, 0xc1);
            this.label3.TabIndex = 7;
            this.label2.BackColor = Color.FromArgb(0x40, 0x40, 0x40);
            this.label2.Cursor = Cursors.SizeAll;
            this.label2.Font = new Font("微软雅黑", 10.5f, FontStyle.Regular, GraphicsUnit.Point, 0x86);
            this.label2.ForeColor = Color.White;
            this.label2.Location = new Point(-6, 0);
            this.label2.Name = "label2";
            this.label2.Size = new Size(0x223, 40);
            this.label2.TabIndex = 6;
            this.label2.Text = "程序安装进度";
            this.label2.TextAlign = ContentAlignment.MiddleCenter;
            this.label2.MouseDown += new MouseEventHandler(this.label2_MouseDown);
            this.progressBar1.BackColor = Color.White;
            this.progressBar1.Location = new Point(0x15, 0x55);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new Size(0x1f3, 30);
            this.progressBar1.TabIndex = 4;
            this.label1.AutoSize = true;
            this.label1.BackColor = Color.Transparent;
            this.label1.Font = new Font("微软雅黑", 9f, FontStyle.Regular, GraphicsUnit.Point, 0x86);
            this.label1.ForeColor = Color.FromArgb(0x40, 0x40, 0x40);
            this.label1.Location = new Point(0x15, 0x3d);
            this.label1.Name = "label1";
            this.label1.Size = new Size(0x56, 0x11);
            this.label1.TabIndex = 5;
            this.label1.Text = "安装进度：0%";
            this.eventLog1.SynchronizingObject = this;
            base.AutoScaleDimensions = new SizeF(6f, 12f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(0x21d, 0x182);
            base.Controls.Add(this.panel2);
            base.FormBorderStyle = FormBorderStyle.None;
            base.Icon = (Icon) resources.GetObject("$this.Icon");
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "SetupSpeed";
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = "明振脚本浏览器安装进度";
            base.Load += new EventHandler(this.SetupSpeed_Load);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.eventLog1.EndInit();
            base.ResumeLayout(false);
        }
    }
}
