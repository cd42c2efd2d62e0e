/*
 * Holds five string settings that are loaded from, and written back to, a small XML file whose
 * elements sit directly under a "root" element. The constructor reads the values only when the
 * file already exists; otherwise every property stays null until it is assigned. SaveUpdateXml
 * uses reflection to write every public property, either by updating the matching elements of the
 * existing file or by building a new file from scratch.
 */
namespace Setup.Utility
{
    using System.IO;
    using System.Windows.Forms;
    using System.Xml;

    public class SoftAttributeXml
    {
        private string XMLFile = "";

        /// <summary>
        /// The path is kept so SaveUpdateXml can write back to the same file. When the file exists,
        /// all five child elements must be present, because SelectSingleNode returns null for an
        /// absent element and reading InnerText on null throws.
        /// </summary>
        public SoftAttributeXml(string xmlFile)
        {
            this.XMLFile = xmlFile;
            if (File.Exists(xmlFile))
            {
                XmlDocument document = new XmlDocument();
                document.Load(xmlFile);
                XmlNode node = document.SelectSingleNode("root");
                this.SoftVersion = node.SelectSingleNode("SoftVersion").InnerText;
                this.SoftName = node.SelectSingleNode("SoftName").InnerText;
                this.SoftTitle = node.SelectSingleNode("SoftTitle").InnerText;
                this.OfficialWeb = node.SelectSingleNode("OfficialWeb").InnerText;
                this.SoftGuid = node.SelectSingleNode("SoftGuid").InnerText;
            }
        }

        public void SaveUpdateXml()
        {
            if (File.Exists(this.XMLFile))
            {
                XmlDocument document = new XmlDocument();
                document.Load(this.XMLFile);
                XmlNode node = document.SelectSingleNode("root");
                // Each public property is matched by name to a child element, so every property
                // needs an element with that name in the file and a non-null value before saving.
                foreach (System.Reflection.PropertyInfo info in GetType().GetProperties())
                {
                    node[info.Name].InnerText = info.GetValue(this, null).ToString();
                }
                document.Save(this.XMLFile);
            }
            else
            {
                XmlDocument document = new XmlDocument();
                // A new file gets a UTF-8 declaration, then one element per property in the order
                // reflection returns them.
                document.AppendChild(document.CreateXmlDeclaration("1.0", "UTF-8", null));
                XmlElement root = document.CreateElement("root");
                foreach (System.Reflection.PropertyInfo info in GetType().GetProperties())
                {
                    XmlElement element = document.CreateElement(info.Name);
                    element.InnerText = info.GetValue(this, null).ToString();
                    root.AppendChild(element);
                }
                document.AppendChild(root);
                document.Save(this.XMLFile);
            }
        }

        public string OfficialWeb { get; set; }

        public string SoftGuid { get; set; }

        public string SoftName { get; set; }

        public string SoftTitle { get; set; }

        public string SoftVersion { get; set; }
    }
}
