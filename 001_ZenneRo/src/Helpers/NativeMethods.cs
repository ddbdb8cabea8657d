/*
 * Imports a shlwapi.dll function by export ordinal 185 rather than by name, with a flags enum for
 * its uType argument.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;


namespace ZenneRo.Helpers
{
    /// <summary>
    /// Button values sit in the low hex digit and icon values in the next, so one of each can be
    /// ORed: YesNo | IconQuestion = 0x24.
    /// </summary>
    public enum MessageBoxCheckFlags : uint
    {
        Ok = 0x00000000,
        OkCancel = 0x00000001,
        YesNo = 0x00000004,
        
        IconHand = 0x00000010,
        IconQuestion = 0x00000020,
        IconExclamation = 0x00000030,
        IconInformation = 0x00000040,  
    }

    internal static class NativeMethods
    {
        [DllImport ("shlwapi.dll", EntryPoint = "#185", CallingConvention = CallingConvention.StdCall)]
        public static extern int SHMessageBoxCheck (
            [In] IntPtr hwnd, [In] string pszText,
            [In] string pszCaption, [In] MessageBoxCheckFlags uType,
            [In] int iDefault, [In] string pszRegVal);

    }
}
