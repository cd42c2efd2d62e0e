using System;

namespace GARTALIN.Client.Core.Empower
{
    /// <summary>
    /// 宿主程序交给SoftLoad的核心配置
    /// </summary>
    [Serializable]
    public class CoreDat
    {
        //接口地址
        public string ApiUrl { get; set; }
    }
}
