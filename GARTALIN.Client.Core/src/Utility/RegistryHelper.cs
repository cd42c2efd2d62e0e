using System;
using Microsoft.Win32;

namespace GARTALIN.Client.Core.Utility
{
    /// <summary>
    /// 键值的根节点名称
    /// </summary>
    public enum RegDomain
    {
        /// <summary>
        /// HKEY_CLASSES_ROOT
        /// </summary>
        ClassesRoot,

        /// <summary>
        /// HKEY_CURRENT_USER
        /// </summary>
        CurrentUser,

        /// <summary>
        /// HKEY_LOCAL_MACHINE
        /// </summary>
        LocalMachine,

        /// <summary>
        /// HKEY_USERS
        /// </summary>
        User,

        /// <summary>
        /// HKEY_CURRENT_CONFIG
        /// </summary>
        CurrentConfig,

        /// <summary>
        /// HKEY_DYN_DATA
        /// </summary>
        DynDa,

        /// <summary>
        /// HKEY_PERFORMANCE_DATA
        /// </summary>
        PerformanceData,
    }

    /// <summary>
    /// 键值的类型
    /// </summary>
    public enum RegValueKind
    {
        /// <summary>
        /// 未知
        /// </summary>
        Unknown,

        /// <summary>
        /// 字符串
        /// </summary>
        String,

        /// <summary>
        /// 可扩展的字符串
        /// </summary>
        ExpandString,

        /// <summary>
        /// 二进制数组
        /// </summary>
        Binary,

        /// <summary>
        /// 双字（Dword）
        /// </summary>
        DWord,

        /// <summary>
        /// 多字符串
        /// </summary>
        MultiString,

        /// <summary>
        /// 长字（Qword）
        /// </summary>
        QWord,
    }
}
