/*
 * Saves an object graph to a file with BinaryFormatter, reads it back, and turns a stream's bytes
 * into a lowercase hex MD5 string; the methods share no state.
 */
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System.Runtime.Serialization.Formatters.Binary;

namespace Setup.Utility
{
    public class FileHandle
    {
        public object DeserializeObject(string filePath)
        {
            // A missing file yields null rather than an exception.
            if (File.Exists(filePath))
            {
                using (FileStream fs = new FileStream(filePath, FileMode.OpenOrCreate))
                {
                    BinaryFormatter deFormatter = new BinaryFormatter();
                    return deFormatter.Deserialize(fs);
                }
            }
            else
                return null;
        }
        public void ObjectSerialize(object obj, string filePath)
        {
            // FileMode.Create truncates any existing file before writing.
            FileStream fs = new FileStream(filePath, FileMode.Create);
            BinaryFormatter serializer = new BinaryFormatter();
            serializer.Serialize(fs, obj);
            fs.Close();
        }
        public string GetAssemblyFSMD5(FileStream AssemblyFS)//計算FILE資料流編碼值
        {
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            // Hashing reads from the stream's current position to its end.
            byte[] hash = md5.ComputeHash(AssemblyFS);
            StringBuilder stringBuilder = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                // "x2" gives two lowercase hex digits per byte (10 becomes "0a"), so 16 hash bytes
                // make 32 characters.
                stringBuilder.Append(hash[i].ToString("x2"));
            }
            return stringBuilder.ToString();
        }
    }
}
