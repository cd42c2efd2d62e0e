/*
 * Maps a RegDomain choice to one of the Registry root keys, then checks for, creates or writes
 * values under one subkey path fixed at construction. Each public method resolves the root again
 * through GetRegDomain and opens the subkey relative to it.
 */
namespace Setup.Utility
{
    using System;
    using Microsoft.Win32;

    public enum RegDomain
    {
        ClassesRoot,
        CurrentUser,
        LocalMachine,
        User,
        CurrentConfig,
        DynDa,
        PerformanceData
    }

    /// <summary>
    /// Only the explicit numbers here are the stored values. Reordering RegDomain shifts its
    /// implicit values.
    /// </summary>
    public enum RegValueKind
    {
        Unknown = 0,
        String = 1,
        ExpandString = 2,
        Binary = 3,
        DWord = 4,
        MultiString = 5,
        QWord = 6
    }

    public class RegeditHelper
    {
        private string SubKey;
        private RegDomain Domain;

        public RegeditHelper(string subKey, RegDomain regDomain)
        {
            SubKey = subKey;
            Domain = regDomain;
        }

        public bool IsSubKeyExist()
        {
            // Opened read-only; a missing subkey yields null, which becomes false.
            using (RegistryKey key = GetRegDomain().OpenSubKey(SubKey))
            {
                return key != null;
            }
        }

        public void CreateSubKey()
        {
            // CreateSubKey also opens an existing subkey, so repeating it is harmless.
            GetRegDomain().CreateSubKey(SubKey).Close();
        }

        public void WriteRegeditKey(string name, object value)
        {
            // Opened writable, so the subkey must already exist, for example through CreateSubKey.
            using (RegistryKey key = GetRegDomain().OpenSubKey(SubKey, true))
            {
                // SetValue picks the stored kind from the value's type, such as int as DWord.
                key.SetValue(name, value);
            }
        }

        private RegistryKey GetRegDomain()
        {
            switch (Domain)
            {
                case RegDomain.ClassesRoot:
                    return Registry.ClassesRoot;
                case RegDomain.CurrentUser:
                    return Registry.CurrentUser;
                case RegDomain.User:
                    return Registry.Users;
                case RegDomain.CurrentConfig:
                    return Registry.CurrentConfig;
#pragma warning disable 618
                // Warning 618 is suppressed because DynData is marked obsolete.
                case RegDomain.DynDa:
                    return Registry.DynData;
#pragma warning restore 618
                case RegDomain.PerformanceData:
                    return Registry.PerformanceData;
                default:
                    // Reached by RegDomain.LocalMachine and by any value outside the listed cases.
                    return Registry.LocalMachine;
            }
        }
    }
}
