/*
 * Reads software metadata from an XML file whose top element is named "root", copying the text of
 * five child elements into settable string properties; if the file does not exist, nothing is read
 * and every property stays null.
 */
namespace Uninstall
{
    using System.Xml;
    using System.IO;

    public class SoftAttributeXml
    {
        string XMLFile = "";
        public SoftAttributeXml(string xmlFile)
        {
            XMLFile = xmlFile;

            // Only existence is checked here; a missing root or child element makes
            // SelectSingleNode return null, so the InnerText access below throws
            // NullReferenceException.
            if (File.Exists(xmlFile))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(xmlFile);

                XmlNode node = doc.SelectSingleNode("root");

                SoftVersion = node.SelectSingleNode("SoftVersion").InnerText;
                SoftName = node.SelectSingleNode("SoftName").InnerText;
                SoftTitle = node.SelectSingleNode("SoftTitle").InnerText;
                OfficialWeb = node.SelectSingleNode("OfficialWeb").InnerText;
                SoftGuid = node.SelectSingleNode("SoftGuid").InnerText;
            }

        }

        public string SoftVersion { get; set; }
        public string SoftTitle { get; set; }
        public string SoftGuid { get; set; }
        public string SoftName { get; set; }

        public string OfficialWeb { get; set; }

    }
}
