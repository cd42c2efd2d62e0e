/*
 * Holds a script's name, title and icon location for the installer.
 */
namespace Setup
{
    public class ScriptInfo
    {
        public string ScriptName { get; set; }
        public string ScriptTitle { get; set; }
        //图标地址
        public string ScriptIcon { get; set; }
    }
}
