/*
 * Sends JSON POST requests to the configured API and parses the replies. The constructor keeps the
 * CoreDat, whose ApiUrl is the base address. Post joins that base with the controller and action,
 * serializes the data as the request body and returns the reply as a JObject.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Net;
using System.Text;

namespace GARTALIN.Client.Core.Empower
{
    public class ApiObjectBase
    {
        private CoreDat CD;
        public ApiObjectBase(CoreDat cd, FileStream assemblyfs)
        {
            CD = cd;
        }

        /// <summary>
        /// 以JSON提交数据到 接口地址/controller/action，返回解析后的JObject；请求失败时抛出异常
        /// </summary>
        public JObject Post(string controller, string action, object data)
        {
            using (WebClient client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                // Trailing slashes are trimmed from the base, so a base ending in '/' still gives
                // a single slash before the controller. An HTTP error status makes UploadString
                // throw WebException, and a reply that is not a JSON object makes JObject.Parse
                // throw.
                string reply = client.UploadString(CD.ApiUrl.TrimEnd('/') + "/" + controller + "/" + action, JsonConvert.SerializeObject(data));
                return JObject.Parse(reply);
            }
        }
    }
}
