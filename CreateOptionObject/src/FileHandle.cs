/*
 * Saves an object graph to a file and reads it back with BinaryFormatter, and turns a stream's MD5
 * hash into a hex string. A file written by ObjectSerialize can be read back by DeserializeObject
 * from the same path.
 */
using System;
using System.Linq;
using System.Web;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;

namespace CreateOptionObject
{
    public class FileHandle
    {
        public object DeserializeObject(string filePath)
        {
            // A missing file yields null rather than an exception, so callers must check the
            // result.
            if (File.Exists(filePath))
            {
                using (FileStream fsopen = new FileStream(filePath, FileMode.OpenOrCreate))
                {
                    BinaryFormatter bf = new BinaryFormatter();
                    return bf.Deserialize(fsopen);
                }
            }
            return null;
        }
        public void ObjectSerialize(object obj, string filePath)
        {
            // FileMode.Create replaces any existing file at this path.
            FileStream fsSave = new FileStream(filePath, FileMode.Create);
            BinaryFormatter bf = new BinaryFormatter();
            bf.Serialize(fsSave, obj);
            fsSave.Close();
        }
        public string GetAssemblyFSMD5(FileStream AssemblyFS)
        {
            MD5 md5 = new MD5CryptoServiceProvider();
            // Hashes from the stream's current position to its end, so the caller sets the
            // position; the 16 hash bytes become 32 lowercase hex characters.
            System.Byte[] fsbuffer = md5.ComputeHash(AssemblyFS);
            System.Text.StringBuilder str = new System.Text.StringBuilder();
            for (int i = 0; i < fsbuffer.Length; i++)
            {
                str.Append(fsbuffer[i].ToString("x2"));
            }
            return str.ToString();

        }
    }
}
