using Setup.WinForm;
using System;
using System.IO;
using System.Windows.Forms;

namespace Setup
{
    static class Program
    {
        /// <summary>
        /// Setup.exe [安装目录]，默认为程序文件夹下的VelmeZa
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            string setupPath = args.Length > 0 ? args[0] : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), SetupConfig.SoftName);
            if (!setupPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                setupPath += Path.DirectorySeparatorChar;
            }
            Application.Run(new SetupSpeed(setupPath, true, true, null));
        }
    }
}
