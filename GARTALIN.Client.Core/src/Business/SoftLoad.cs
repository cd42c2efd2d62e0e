/*
 * Fetches software attributes from a server once, at construction, and uses the same stored
 * response to decide whether to start an update. It also keeps a local XML copy of update
 * settings. SoftLoad posts a single request and keeps the parsed reply in Jobj, and LoadUpdate
 * later reads that reply without contacting the server again. SoftUpdateXml maps
 * SoftUpdateXmlModel to a "root" element with one child element per property, so the element names
 * must match the property names exactly. LoadXmlFile returns null on any failure, while the two
 * setters let exceptions propagate to the caller.
 */
using GARTALIN.Client.Core.Empower;
using GARTALIN.Client.Core.Utility;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Windows.Forms;

namespace GARTALIN.Client.Core.Business
{
    public class SoftLoad
    {
        private CoreDat CD;
        private FileStream AssemblyFS;
        public ApiObjectBase MZApi { get; set; }
        public SoftAttributeModel SoftAttributeModel { get; set; }
        /// <summary>
        /// Parsed server reply from the constructor, shared with LoadUpdate so no second request is
        /// made.
        /// </summary>
        private JObject Jobj;
        public SoftLoad(CoreDat cd, FileStream assemblyfs)
        {
            CD = cd;
            AssemblyFS = assemblyfs;
            MZApi = new ApiObjectBase(CD, AssemblyFS);
            // The request body is empty. If the reply lacks Data or Data.SoftAttributeData, the
            // next line throws and construction fails.
            Jobj = MZApi.Post("SoftAttribute", "GetAttributeInfo", new
            {
            });
            SoftAttributeModel = JsonConvert.DeserializeObject<SoftAttributeModel>(Jobj["Data"]["SoftAttributeData"].ToString());
        }

        /// <summary>
        /// 更新流程
        /// </summary>
        /// <param name="CancelVersion">已取消的版本号</param>
        /// <param name="ConfirmFunc">执行更新</param>
        /// <param name="CancelFunc">取消更新</param>
        /// <returns>是否启动更新</returns>
        public bool LoadUpdate(string CancelVersion, Action<SoftUpdateXmlModel> ConfirmFunc, Action<string> CancelFunc)
        {
            // Stays false unless the update is mandatory or the user agrees to it.
            bool IsConfirm = false;
            if (Jobj["Data"]["UpdateData"] != null)
            {
                SoftUpdateXmlModel SUX = JsonConvert.DeserializeObject<SoftUpdateXmlModel>(Jobj["Data"]["UpdateData"].ToString());
                // Replaces any state sent by the server, so a freshly offered update always starts
                // as "NONE".
                SUX.UpdateState = "NONE";
                // bool.Parse throws if IsMustUpdate is missing or not a true/false text. A
                // mandatory update only shows a warning, ignores CancelVersion and cannot be
                // declined.
                if (bool.Parse(Jobj["Data"]["UpdateData"]["IsMustUpdate"].ToString()))
                {
                    SysMessage.Warning((string)Jobj["Data"]["UpdateData"]["UpdateMsg"]);
                    IsConfirm = true;
                }else if(CancelVersion != SUX.UpdateVersion)
                {
                    // An optional update is offered only if its version differs from
                    // CancelVersion. For example, with CancelVersion "2.1" and UpdateVersion "2.1"
                    // nothing is shown and the method returns false.
                    if (!SysMessage.QuestionByBool((string)Jobj["Data"]["UpdateData"]["UpdateMsg"]))
                    {
                        // Receives the declined version, which can be passed back as CancelVersion
                        // to suppress the prompt for that version.
                        CancelFunc(SUX.UpdateVersion);
                    }
                    else
                        IsConfirm = true;
                }

                if (IsConfirm)
                {
                    ConfirmFunc(SUX);
                }
            }
            // True exactly when ConfirmFunc was invoked.
            return IsConfirm;
        }
    }

    /// <summary>
    /// Filled from Data.SoftAttributeData in the server reply.
    /// </summary>
    public class SoftAttributeModel
    {
        public int SAID { get; set; }
        public string SoftName { get; set; }
        public string SoftNewVersion { get; set; }
        public string SoftTitle { get; set; }
        public DateTime? CreateTime { get; set; }
        public string OfficialUrl { get; set; }
    }

    /// <summary>
    /// The same shape is read from the server JSON and written to or read from the local XML file.
    /// </summary>
    public class SoftUpdateXmlModel
    {
        /// <summary>
        /// 打包文件的下载地址
        /// </summary>
        public string PackDownUrl { get; set; }
        /// <summary>
        /// 更新的标题
        /// </summary>
        public string UpdateTitle { get; set; }
        /// <summary>
        /// 更新的版本号
        /// </summary>
        public string UpdateVersion { get; set; }
        /// <summary>
        /// 当前升级状态
        /// </summary>
        public string UpdateState { get; set; }
        /// <summary>
        /// 更新模式
        /// </summary>
        public int UpdateMode { get; set; }
        /// <summary>
        /// 解压路径
        /// </summary>
        public string UnzipPath { get; set; }
        /// <summary>
        /// 完成后运行的文件
        /// </summary>
        public string CompleteRun { get; set; }
        /// <summary>
        /// 完成后是否删除升级包
        /// </summary>
        public bool CompleteIsDeletePack { get; set; }
        /// <summary>
        /// 升级包名字
        /// </summary>
        public string PackName { get; set; }
        /// <summary>
        /// 异常状态时打开连接
        /// </summary>
        public string AbnormalOpenUrl { get; set; }
    }

    public class SoftUpdateXml
    {
        /// <summary>
        /// 加载xml文件
        /// </summary>
        /// <param name="xmlFile"></param>
        /// <returns></returns>
        public SoftUpdateXmlModel LoadXmlFile(string xmlFile)
        {
            // Catches every failure, such as a missing file, a missing element (null node) or
            // unparsable UpdateMode or CompleteIsDeletePack text, and returns null instead.
            try
            {
                SoftUpdateXmlModel SUX = new SoftUpdateXmlModel();

                System.Xml.XmlDocument xDoc = new System.Xml.XmlDocument();
                xDoc.Load(xmlFile);
                // The document element must be named "root", otherwise the next access throws and
                // the method yields null.
                System.Xml.XmlNode xRoot = xDoc.SelectSingleNode("root");
                SUX.PackDownUrl = xRoot.SelectSingleNode("PackDownUrl").InnerText;
                SUX.UnzipPath = xRoot.SelectSingleNode("UnzipPath").InnerText;
                SUX.UpdateState = xRoot.SelectSingleNode("UpdateState").InnerText;
                SUX.UpdateTitle = xRoot.SelectSingleNode("UpdateTitle").InnerText;
                SUX.UpdateVersion = xRoot.SelectSingleNode("UpdateVersion").InnerText;
                SUX.UpdateMode = int.Parse(xRoot.SelectSingleNode("UpdateMode").InnerText);
                SUX.CompleteIsDeletePack = bool.Parse(xRoot.SelectSingleNode("CompleteIsDeletePack").InnerText);
                SUX.CompleteRun = xRoot.SelectSingleNode("CompleteRun").InnerText;
                SUX.PackName = xRoot.SelectSingleNode("PackName").InnerText;
                SUX.AbnormalOpenUrl = xRoot.SelectSingleNode("AbnormalOpenUrl").InnerText;

                return SUX;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// 设置更新状态
        /// </summary>
        /// <param name="xmlFile"></param>
        /// <param name="StateStr"></param>
        public void SetUpdateState(string xmlFile, string StateStr)
        {
            // No exception handling here: a missing file, root or UpdateState element throws. Only
            // UpdateState is changed, and every other element is saved back as it was.
            System.Xml.XmlDocument xDoc = new System.Xml.XmlDocument();
            xDoc.Load(xmlFile);
            System.Xml.XmlNode xRoot = xDoc.SelectSingleNode("root");
            xRoot.SelectSingleNode("UpdateState").InnerText = StateStr;

            xDoc.Save(xmlFile);
        }

        /// <summary>
        /// 设置/创建更新文件
        /// </summary>
        /// <param name="xmlFile"></param>
        /// <param name="suModel"></param>
        public void SetUpdateXml(string xmlFile, SoftUpdateXmlModel suModel)
        {
            // An existing file is updated in place, so each model property needs a matching child
            // element, or xRoot[pi.Name] is null and the write throws. Extra elements are left
            // untouched.
            if (File.Exists(xmlFile))
            {
                System.Xml.XmlDocument XDoc = new System.Xml.XmlDocument();
                XDoc.Load(xmlFile);
                System.Xml.XmlNode xRoot = XDoc.SelectSingleNode("root");
                foreach (var pi in suModel.GetType().GetProperties())
                {
                    // Convert.ToString writes bools as "True"/"False", which bool.Parse in
                    // LoadXmlFile accepts, and turns null strings into empty text.
                    xRoot[pi.Name].InnerText = Convert.ToString(pi.GetValue(suModel));
                }
                XDoc.Save(xmlFile);
            }
            else
            {
                // A new file gets an XML declaration, then a root with one element per property in
                // the order reflection returns them.
                System.Xml.XmlDocument XDoc = new System.Xml.XmlDocument();
                XDoc.AppendChild(XDoc.CreateXmlDeclaration("1.0", "UTF-8", null));

                System.Xml.XmlElement xRoot = XDoc.CreateElement("root");
                foreach (var pi in suModel.GetType().GetProperties())
                {
                    System.Xml.XmlElement xEl = XDoc.CreateElement(pi.Name);
                    xEl.InnerText = Convert.ToString(pi.GetValue(suModel));
                    xRoot.AppendChild(xEl);
                }

                XDoc.AppendChild(xRoot);

                XDoc.Save(xmlFile);
            }
        }
    }
}
