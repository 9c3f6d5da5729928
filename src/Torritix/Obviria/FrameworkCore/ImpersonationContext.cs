/*
 * Impersonates the account that owns a given process. Impersonate opens the process token with
 * query, duplicate and impersonate rights, builds a WindowsIdentity from it and starts
 * impersonation on the calling thread. It returns the context whose disposal reverts the thread to
 * its earlier identity. Instances come only from From, which keeps the Process for later calls.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace Torritix.Obviria.FrameworkCore
{
    /// <summary>
    /// Runs code as the user who owns a process. Needs Windows.
    /// </summary>
    public class ImpersonationContext
    {
        private const uint TOKEN_DUPLICATE = 0x0002;
        private const uint TOKEN_IMPERSONATE = 0x0004;
        private const uint TOKEN_QUERY = 0x0008;

        private readonly Process _process;

        private ImpersonationContext(Process process)
        {
            _process = process;
        }

        public static ImpersonationContext From(Process process)
        {
            return new ImpersonationContext(process);
        }

        /// <summary>
        /// Impersonates the owner of the process until the result is disposed.
        /// </summary>
        public IDisposable Impersonate()
        {
            if (!OpenProcessToken(_process.Handle, TOKEN_QUERY | TOKEN_DUPLICATE | TOKEN_IMPERSONATE, out IntPtr token))
            {
                // SetLastError on the import is what lets GetLastWin32Error report why
                // OpenProcessToken failed.
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            try
            {
                using (var identity = new WindowsIdentity(token))
                {
                    return identity.Impersonate();
                }
            }
            finally
            {
                // This closes the raw handle whether the identity is built or throws;
                // WindowsIdentity works from its own duplicate of the token.
                CloseHandle(token);
            }
        }

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool OpenProcessToken(IntPtr processHandle, uint desiredAccess, out IntPtr tokenHandle);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);
    }
}
