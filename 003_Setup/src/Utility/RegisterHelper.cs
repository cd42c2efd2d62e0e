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
}
