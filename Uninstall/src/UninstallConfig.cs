/*
 * Supplies two fixed name lists, one of files and one of directories, exposed as static read-only
 * properties with no instance state.
 */
namespace Uninstall
{
    public class UninstallConfig
    {
        public static string[] RootFileList
        {
            get
            {
                // A fresh array is built on every access, so a caller that changes its copy does
                // not alter what later reads return.
                return new string[]
                {
                    "VelmeZa.exe", "VelmeZa.db",
                    "GARTALIN.Client.Core.dll", "ICSharpCode.SharpZipLib.dll", "coo.exe",
                    "VelmeZa.exe.config", "VelmeZa.OpenClass.dll",
                    "VelmeZa3.0.zip", "Newtonsoft.Json.dll", "Newtonsoft.Json.xml", "NPOI.dll", "NPOI.OOXML.dll",
                    "NPOI.OpenXml4Net.dll","NPOI.OpenXmlFormats.dll", "System.Data.SQLite.dll", "SoftAttribute.xml",
                    "MZDefend.exe","HtmlAgilityPack.dll","GARTALIN.RewriteControl.dll","InitiSubasse.exe",
                    "Microsoft.Web.WebView2.Core.dll", "Microsoft.Web.WebView2.WinForms.dll"
                };
            }
        }

        public static string[] RootDirList
        {
            get
            {
                // These are bare directory names with no path parts.
                return new string[] { "Cache", "CodeScript", "ExpandDll", "Update", "x64", "x86", "AutoStart", "ScriptIcon", "CodeScriptBack", "EBCache" ,"runtimes" };
            }
        }
    }
}
