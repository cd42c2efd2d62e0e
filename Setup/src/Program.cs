/*
 * Starts the installer window. The install folder comes from the first argument, or defaults to a
 * folder under Program Files. Optional script details come from the next three arguments.
 */
using Setup.WinForm;
using System;
using System.IO;
using System.Windows.Forms;

namespace Setup
{
    static class Program
    {
        /// <summary>
        /// Setup.exe [安装目录] [脚本名称 脚本标题 脚本图标地址]，安装目录默认为程序文件夹下的VelmeZa
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            string setupPath = args.Length > 0 ? args[0] : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), SetupConfig.SoftName);
            if (!setupPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                setupPath += Path.DirectorySeparatorChar;
            }
            // The script details need arguments 1 to 3 together. With fewer than four arguments,
            // the window gets null instead.
            ScriptInfo si = args.Length > 3 ? new ScriptInfo { ScriptName = args[1], ScriptTitle = args[2], ScriptIcon = args[3] } : null;
            Application.Run(new SetupSpeed(setupPath, true, true, si));
        }
    }
}
