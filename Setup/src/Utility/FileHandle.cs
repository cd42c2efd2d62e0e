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
            if (System.IO.File.Exists(filePath))
            {
                using (FileStream fs = new FileStream(filePath, FileMode.OpenOrCreate))
                {
                    BinaryFormatter deFormatter = new BinaryFormatter();
                    object GameRecordObj = deFormatter.Deserialize(fs);
                    fs.Close();
                    return GameRecordObj;
                }
            }
            else
                return null;
        }
        public void ObjectSerialize(object obj, string filePath)
        {
            FileStream fs = new FileStream(filePath, FileMode.Create);
            BinaryFormatter serializer = new BinaryFormatter();
            serializer.Serialize(fs, obj);
            fs.Close();
        }
        public string GetAssemblyFSMD5(FileStream AssemblyFS)//計算FILE資料流編碼值
        {
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] s = md5.ComputeHash(AssemblyFS);
            StringBuilder stringBuilder = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                stringBuilder.Append(s[i].ToString("x2"));
            }
            return stringBuilder.ToString();
        }
    }
}
