/*
 * Removes the installed files and folders from the uninstaller's own folder. It then reports which
 * software was removed, using the title read from the attribute XML before anything was deleted.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace Uninstall
{
    public static class Program
    {
        [STAThread]
        static void Main()
        {
            string softTitle = Remove(AppDomain.CurrentDomain.BaseDirectory);
            MessageBox.Show(softTitle + " 已卸载", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// 删除安装目录下UninstallConfig列出的文件和文件夹，返回删除前读到的软件标题
        /// </summary>
        public static string Remove(string setupPath)
        {
            // Built before any deletion, so the title is read while the install folder is still
            // untouched.
            SoftAttributeXml softAttribute = new SoftAttributeXml(Path.Combine(setupPath, "SoftAttribute.xml"));
            foreach (string file in UninstallConfig.RootFileList)
            {
                string path = Path.Combine(setupPath, file);
                // Entries that are already missing are skipped rather than causing a failure, and
                // folders are deleted together with their contents.
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            foreach (string dir in UninstallConfig.RootDirList)
            {
                string path = Path.Combine(setupPath, dir);
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
            }
            return softAttribute.SoftTitle;
        }
    }
}
