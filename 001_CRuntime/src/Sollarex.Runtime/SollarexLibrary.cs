/*
 * Loads a native library, looks up each mapped export by name and hands every one it finds to its
 * mapping as a delegate. It records whether each export was found in delegateStatus. Free releases
 * the handle again and returns IntPtr.Zero, so a caller can write handle = Free(handle) and clear
 * its field in the same step.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Sollarex
{
    // Loads a runtime DLL and maps its exports to the delegates of LedHostCS / LedWinCS
    internal static class SollarexLibrary
    {
        internal static IntPtr Load(string dllPath, SollarexFunctionMapping[] mappings, Dictionary<string, bool> delegateStatus)
        {
            IntPtr handle = NativeMethods.LoadLibrary(dllPath);
            if (handle == IntPtr.Zero)
            {
                int error_code = Marshal.GetLastWin32Error();
                throw new Exception($"Failed to load library (ErrorCode: {error_code}). Path = {dllPath}");
            }

            foreach (SollarexFunctionMapping mapping in mappings)
            {
                IntPtr address = NativeMethods.GetProcAddress(handle, mapping.FunctionName);
                // A missing export does not fail the load: its name is recorded as false and its
                // mapping gets no delegate.
                delegateStatus[mapping.FunctionName] = address != IntPtr.Zero;
                if (address != IntPtr.Zero)
                {
                    mapping.AssignDelegate(Marshal.GetDelegateForFunctionPointer(address, mapping.DelegateType));
                }
            }
            return handle;
        }

        internal static IntPtr Free(IntPtr handle)
        {
            if (handle != IntPtr.Zero)
            {
                NativeMethods.FreeLibrary(handle);
            }
            return IntPtr.Zero;
        }
    }
}
