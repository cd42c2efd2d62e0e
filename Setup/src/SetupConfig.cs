/*
 * Constants that name, title and version the installed software, plus its website address.
 */
namespace Setup
{
    public class SetupConfig
    {
        public const string SoftName = "VelmeZa";
        public const string SoftTitle = "明振脚本浏览器";
        public const string SoftVersion = "3.0";
        public const string OfficialWeb = "https://www.velmeza.example";
    }
}
