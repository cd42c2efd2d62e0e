/*
 * Builds a throwaway install folder, runs Uninstall.Program.Remove on it, and checks the returned
 * title and which entries survive.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace VelmeZa.Tests
{
    public class UninstallTests
    {
        [Fact]
        public void RemoveDeletesTheListedFilesAndFoldersAndKeepsTheRest()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(dir, "Cache", "sub"));
            File.WriteAllText(Path.Combine(dir, "coo.exe"), "");
            File.WriteAllText(Path.Combine(dir, "Uninstall.exe"), "");
            File.WriteAllText(Path.Combine(dir, "mine.txt"), "");
            // SoftTitle here is the value Remove is expected to return.
            File.WriteAllText(Path.Combine(dir, "SoftAttribute.xml"), "<root><SoftVersion>3.0</SoftVersion><SoftName>VelmeZa</SoftName><SoftTitle>明振脚本浏览器</SoftTitle><OfficialWeb>w</OfficialWeb><SoftGuid>g</SoftGuid></root>");

            Assert.Equal("明振脚本浏览器", Uninstall.Program.Remove(dir));
            // Cache with its subfolder, coo.exe and SoftAttribute.xml must be gone; ordinal
            // sorting puts Uninstall.exe before mine.txt because uppercase letters sort first.
            Assert.Equal(new[] { "Uninstall.exe", "mine.txt" }, Directory.GetFileSystemEntries(dir).Select(Path.GetFileName).OrderBy(n => n, System.StringComparer.Ordinal));
        }
    }
}
