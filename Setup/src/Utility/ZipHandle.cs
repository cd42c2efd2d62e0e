/*
 * Wraps SharpZipLib to pack a single file or a whole directory tree into one archive, and to
 * unpack an archive into a folder while raising progress events. Zip checks whether the path is a
 * directory or a file. Directory packing opens one ZipOutputStream and passes it down a recursion
 * that writes each folder's entries, prefixed by the names of its parent folders. UnZip streams
 * each entry to disk in 2048-byte chunks, skips entries that resolve outside the target folder and
 * reports progress through UnZipProcess. Packing failures are caught and returned as false, while
 * UnZip closes its streams and lets exceptions propagate.
 */
namespace Setup.Utility
{
    using ICSharpCode.SharpZipLib.Checksum;
    using ICSharpCode.SharpZipLib.Zip;
    using System;
    using System.IO;

    public class ZipHandle
    {
        /// <summary>
        /// Reads the whole file into memory and writes it as a single entry named after the file
        /// alone, without its directory. The return inside try still runs the finally block, which
        /// finishes and closes the archive, and any exception turns the result into false.
        /// </summary>
        private bool ZipFile(string FileToZip, string ZipedFile, int level)
        {
            if (!File.Exists(FileToZip))
            {
                throw new FileNotFoundException("指定要压缩的文件: " + FileToZip + " 不存在!");
            }
            FileStream baseInputStream = null;
            ZipOutputStream zipStream = null;
            ZipEntry entry = null;
            bool flag = true;
            try
            {
                baseInputStream = File.OpenRead(FileToZip);
                byte[] buffer = new byte[baseInputStream.Length];
                baseInputStream.Read(buffer, 0, buffer.Length);
                baseInputStream.Close();
                // The same variable is reused for the output file so the finally block closes
                // whichever stream is open at the time.
                baseInputStream = File.Create(ZipedFile);
                zipStream = new ZipOutputStream(baseInputStream);
                entry = new ZipEntry(Path.GetFileName(FileToZip));
                zipStream.PutNextEntry(entry);
                zipStream.SetLevel(level);
                zipStream.Write(buffer, 0, buffer.Length);
                return flag;
            }
            catch
            {
                flag = false;
            }
            finally
            {
                if (entry != null)
                {
                    entry = null;
                }
                if (zipStream != null)
                {
                    zipStream.Finish();
                    zipStream.Close();
                }
                if (baseInputStream != null)
                {
                    baseInputStream.Close();
                    baseInputStream = null;
                }
                GC.Collect();
                GC.Collect(1);
            }
            return flag;
        }

        /// <summary>
        /// Returns false for a missing folder. This method owns the output stream and closes it
        /// only after the whole recursion, so every nested call writes into the same archive. For
        /// example, zipping C:\data produces entries such as "data/" and "data/a.txt".
        /// </summary>
        private bool ZipFileDirectory(string FolderToZip, string ZipedFile, int level)
        {
            if (!Directory.Exists(FolderToZip))
            {
                return false;
            }
            ZipOutputStream stream = new ZipOutputStream(File.Create(ZipedFile));
            stream.SetLevel(level);
            bool flag = this.ZipFileDirectory(FolderToZip, stream, "");
            stream.Finish();
            stream.Close();
            return flag;
        }

        private bool ZipFileDirectory(string FolderToZip, ZipOutputStream s, string ParentFolderName)
        {
            bool flag = true;
            ZipEntry entry = null;
            FileStream stream = null;
            Crc32 crc = new Crc32();
            try
            {
                // The trailing slash marks this as a folder entry. At the top level
                // ParentFolderName is "", so Path.Combine yields just "data/".
                entry = new ZipEntry(Path.Combine(ParentFolderName, Path.GetFileName(FolderToZip) + "/"));
                s.PutNextEntry(entry);
                s.Flush();
                foreach (string file in Directory.GetFiles(FolderToZip))
                {
                    stream = File.OpenRead(file);
                    byte[] buffer = new byte[stream.Length];
                    stream.Read(buffer, 0, buffer.Length);
                    entry = new ZipEntry(Path.Combine(ParentFolderName, Path.GetFileName(FolderToZip) + "/" + Path.GetFileName(file)));
                    // Size and CRC are set before PutNextEntry so the entry header carries them.
                    entry.DateTime = DateTime.Now;
                    entry.Size = stream.Length;
                    stream.Close();
                    crc.Reset();
                    crc.Update(buffer);
                    entry.Crc = crc.Value;
                    s.PutNextEntry(entry);
                    s.Write(buffer, 0, buffer.Length);
                }
            }
            catch
            {
                flag = false;
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                    stream = null;
                }
                if (entry != null)
                {
                    entry = null;
                }
                GC.Collect();
                GC.Collect(1);
            }
            // Subfolders are handled after the files and outside the try block, so a file failure
            // is only recorded in flag, while the first failing subfolder stops the loop and
            // returns false.
            foreach (string folder in Directory.GetDirectories(FolderToZip))
            {
                if (!this.ZipFileDirectory(folder, s, Path.Combine(ParentFolderName, Path.GetFileName(FolderToZip))))
                {
                    return false;
                }
            }
            return flag;
        }

        public event EventHandler<UnZipProcessEvent> UnZipProcess;

        /// <summary>
        /// A directory takes precedence over a file. A path that is neither returns false without
        /// creating any output.
        /// </summary>
        public bool Zip(string FileToZip, string ZipedFile, int level)
        {
            if (Directory.Exists(FileToZip))
            {
                return this.ZipFileDirectory(FileToZip, ZipedFile, level);
            }
            return (File.Exists(FileToZip) && this.ZipFile(FileToZip, ZipedFile, level));
        }

        public void UnZip(string FileToUnZip, string TargetFolder)
        {
            if (File.Exists(FileToUnZip))
            {
                // Environment variables in the target, such as %TEMP%, are expanded before the
                // folder is created.
                TargetFolder = Environment.ExpandEnvironmentVariables(TargetFolder);
                if (!Directory.Exists(TargetFolder))
                {
                    Directory.CreateDirectory(TargetFolder);
                }
                ZipInputStream stream = null;
                ZipEntry entry = null;
                FileStream fileStream = null;
                try
                {
                    FileStream baseInputStream = File.OpenRead(FileToUnZip);
                    stream = new ZipInputStream(baseInputStream);
                    long num = 0L;
                    long length = baseInputStream.Length;
                    // The root ends with a separator, so C:\out does not match C:\output as a
                    // prefix. Any entry whose full path falls outside it is skipped, and the
                    // comparison ignores case.
                    string root = GetFolderRoot(TargetFolder);
                    while ((entry = stream.GetNextEntry()) != null)
                    {
                        if (entry.Name == string.Empty)
                        {
                            continue;
                        }
                        string path = Path.Combine(TargetFolder, entry.Name);
                        if (!Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }
                        // Names ending in a slash are treated as folders and created. Any other
                        // name is written as a file, and File.Create needs its parent folder to
                        // exist already.
                        if (!(path.EndsWith("/") || path.EndsWith(@"\")))
                        {
                            fileStream = File.Create(path);
                            int count;
                            byte[] buffer = new byte[2048];
                            while (true)
                            {
                                count = stream.Read(buffer, 0, buffer.Length);
                                if (count <= 0)
                                {
                                    break;
                                }
                                // UnZipLength is a running estimate: each chunk adds its byte
                                // count scaled by the ratio of the entry's CompressedSize to
                                // stream.Length, and each step is truncated to a long. TotalLength
                                // is the archive file's size.
                                num += (long) ((double) entry.CompressedSize / stream.Length * count);
                                fileStream.Write(buffer, 0, count);
                                // The event is raised on the calling thread after every chunk is
                                // written.
                                if (this.UnZipProcess != null)
                                {
                                    UnZipProcessEvent e = new UnZipProcessEvent();
                                    e.FileName = path;
                                    e.TotalLength = length;
                                    e.UnZipLength = num;
                                    this.UnZipProcess(this, e);
                                }
                            }
                            fileStream.Close();
                            fileStream = null;
                            continue;
                        }
                        Directory.CreateDirectory(path);
                    }
                }
                finally
                {
                    // With no catch block, any exception still propagates after the output file
                    // and the archive stream are closed here.
                    if (fileStream != null)
                    {
                        fileStream.Close();
                        fileStream = null;
                    }
                    if (entry != null)
                    {
                        entry = null;
                    }
                    if (stream != null)
                    {
                        stream.Close();
                        stream = null;
                    }
                    GC.Collect();
                    GC.Collect(1);
                }
            }
        }

        /// <summary>
        /// A null or empty folder means the current directory. For example, C:\out becomes C:\out\
        /// with a trailing separator for the prefix check in UnZip.
        /// </summary>
        private static string GetFolderRoot(string folder)
        {
            string root = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            return root;
        }

        /// <summary>
        /// FileName is the combined target path of the entry being written. TotalLength and
        /// UnZipLength carry the values described in UnZip.
        /// </summary>
        public class UnZipProcessEvent : EventArgs
        {
            public string FileName { get; set; }

            public long TotalLength { get; set; }

            public long UnZipLength { get; set; }
        }
    }
}
