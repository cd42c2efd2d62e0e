/*
 * Writes a desktop .lnk file byte by byte: a fixed-size header, a LinkInfo block pointing at a
 * local path on a fixed drive, any optional Unicode strings, and a terminating zero block. The two
 * overloads differ only in whether arguments can be passed. A null for any optional string leaves
 * out both its flag bit and its string.
 */
namespace Setup
{
    using System;
    using System.IO;
    using System.Text;

    /// <summary>
    /// 在桌面写入 标题.lnk，按Shell Link (.LNK) 二进制格式直接写文件，不经过COM
    /// </summary>
    public class Shortcut
    {
        public static void CreateDesktopShortcut(string targetPath, string title, string iconPath, string workingDirectory)
        {
            CreateDesktopShortcut(targetPath, null, title, iconPath, workingDirectory);
        }

        public static void CreateDesktopShortcut(string targetPath, string arguments, string title, string iconPath, string workingDirectory)
        {
            string desktop = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            // Creates the desktop folder if it is missing, so that File.Create below has a folder
            // to write into.
            Directory.CreateDirectory(desktop);
            // HasLinkInfo | IsUnicode, plus HasWorkingDir, HasArguments and HasIconLocation when given
            int flags = 0x02 | 0x80 | (workingDirectory != null ? 0x10 : 0) | (arguments != null ? 0x20 : 0) | (iconPath != null ? 0x40 : 0);
            // Stores the target as a null-terminated string in the default code page; an
            // 8-character ASCII path takes 9 bytes.
            byte[] basePath = Encoding.Default.GetBytes(targetPath + "\0");
            const int infoHeaderSize = 0x1c, volumeIdSize = 0x11;
            // File.Create overwrites an existing link with the same title. A title containing
            // characters that file names do not allow makes it throw.
            using (BinaryWriter writer = new BinaryWriter(File.Create(Path.Combine(desktop, title + ".lnk"))))
            {
                // ShellLinkHeader
                writer.Write(0x4c);
                writer.Write(new Guid("00021401-0000-0000-C000-000000000046").ToByteArray());
                writer.Write(flags);
                writer.Write(0);
                writer.Write(0L);
                writer.Write(0L);
                writer.Write(0L);
                writer.Write(0);
                writer.Write(0);
                // A ShowCommand of 1 opens the target in a normal window.
                writer.Write(1);
                writer.Write((short) 0);
                writer.Write((short) 0);
                writer.Write(0);
                writer.Write(0);
                // LinkInfo: VolumeID (fixed drive, empty label), LocalBasePath, empty CommonPathSuffix
                writer.Write(infoHeaderSize + volumeIdSize + basePath.Length + 1);
                writer.Write(infoHeaderSize);
                // LinkInfo flag 1 marks that a VolumeID and a local base path follow the header.
                writer.Write(1);
                writer.Write(infoHeaderSize);
                writer.Write(infoHeaderSize + volumeIdSize);
                writer.Write(0);
                // The suffix offset is 28 + 17 plus the path bytes. A 9-byte path therefore puts
                // the empty suffix at byte 54 and makes the LinkInfo size written above 55.
                writer.Write(infoHeaderSize + volumeIdSize + basePath.Length);
                // VolumeID fields are its size of 17, drive type 3, serial 0 and a label offset of
                // 16, which points at the single zero byte written next.
                writer.Write(volumeIdSize);
                writer.Write(3);
                writer.Write(0);
                writer.Write(0x10);
                writer.Write((byte) 0);
                writer.Write(basePath);
                writer.Write((byte) 0);
                // StringData
                foreach (string str in new string[] { workingDirectory, arguments, iconPath })
                {
                    // Each string is written without a terminator, so its length is given in
                    // UTF-16 units. The order of working folder, arguments and icon matches the
                    // order the format lays these strings out.
                    if (str != null)
                    {
                        writer.Write((short) str.Length);
                        writer.Write(Encoding.Unicode.GetBytes(str));
                    }
                }
                // Four zero bytes end the file as the terminal block.
                writer.Write(0);
            }
        }
    }
}
