/*
 * Finds which processes hold a file open by asking the Windows Restart Manager. The code starts a
 * session, registers the file, and reads the affected-process list with a size-probe call followed
 * by a fill call. The struct and P/Invoke declarations mirror the native signatures, so their
 * field order and sizes must stay as they are. IdentifyLockingProcesses is a lazy iterator, so no
 * native call runs until it is enumerated, and IsLocked applies an optional process filter on top
 * of it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

#pragma warning disable 1591            // disables having to document the undocumented WinAPI signature elements

namespace Renlerio.Core.Utility.IO
{
    /// <summary>
    /// Provides useful methods for working with the File System.
    /// </summary>
    public static class FileUtil
    {
        private const int ERROR_SUCCESS = 0;
        private const int ERROR_MORE_DATA = 234;
        enum RM_APP_TYPE
        {
            RmUnknownApp = 0,
            RmMainWindow = 1,
            RmOtherWindow = 2,
            RmService = 3,
            RmExplorer = 4,
            RmConsole = 5,
            RmCritical = 1000
        }

        private const int RmRebootReasonNone = 0;
        private const int CCH_RM_MAX_APP_NAME = 255;
        private const int CCH_RM_MAX_SVC_NAME = 63;

        /// <summary>
        /// Strings are marshalled inline as fixed-size Unicode buffers; the +1 in each size leaves
        /// room for the terminating null.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct RM_PROCESS_INFO
        {
            public RM_UNIQUE_PROCESS Process;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCH_RM_MAX_APP_NAME + 1)]
            public string strAppName;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCH_RM_MAX_SVC_NAME + 1)]
            public string strServiceShortName;

            public RM_APP_TYPE ApplicationType;
            public uint AppStatus;
            public uint TSSessionId;

            [MarshalAs(UnmanagedType.Bool)]
            public bool bRestartable;
        }

        struct RM_UNIQUE_PROCESS
        {
            public int dwProcessId;
            public System.Runtime.InteropServices.ComTypes.FILETIME ProcessStartTime;
        }

        [DllImport("rstrtmgr.dll", CharSet = CharSet.Unicode)]
        static extern int RmRegisterResources(uint pSessionHandle,
            uint nFiles,
            string[] rgsFilenames,
            uint nApplications,
            [In] RM_UNIQUE_PROCESS[] rgApplications,
            uint nServices,
            string[] rgsServiceNames);

        [DllImport("rstrtmgr.dll", CharSet = CharSet.Auto)]
        static extern int RmStartSession(out uint pSessionHandle, int dwSessionFlags,
            string strSessionKey);

        [DllImport("rstrtmgr.dll")]
        static extern int RmEndSession(uint pSessionHandle);

        [DllImport("rstrtmgr.dll")]
        static extern int RmGetList(uint dwSessionHandle,
            out uint pnProcInfoNeeded, ref uint pnProcInfo,
            [In, Out] RM_PROCESS_INFO[] rgAffectedApps,
            ref uint lpdwRebootReasons);

        /// <summary>
        /// Determines whether the specified file is locked using an optional filter predicate.
        /// </summary>
        public static bool IsLocked(string filePath, Func<Process, bool> fnPredicate = null)
        {
            // With no filter, any locking process counts; Any stops at the first match and
            // disposes the iterator, which ends its session early.
            if (fnPredicate == null)
                fnPredicate = p => true;

            return IdentifyLockingProcesses(filePath).Any(fnPredicate);
        }

        /// <summary>
        /// Identifies the processes locking the specified file.
        /// </summary>
        public static IEnumerable<Process> IdentifyLockingProcesses(string filePath)
        {
            uint handle;
            var key = Guid.NewGuid().ToString();

            // If the session cannot start, nothing is yielded; this return sits outside the try,
            // so no end call is made for a handle that was never opened.
            if (RmStartSession(out handle, 0, key) != ERROR_SUCCESS)
                yield break;

            try
            {
                var files = new[] { filePath };
                if (RmRegisterResources(handle, (uint)files.Length, files, 0, null, 0, null) != ERROR_SUCCESS)
                    yield break;

                uint pnProcInfoNeeded = 0, pnProcInfo = 0, lpdwRebootReasons = RmRebootReasonNone;

                // A null buffer of size zero only asks how many entries exist: ERROR_MORE_DATA
                // means there are some, and ERROR_SUCCESS means the file has no lockers.
                var res = RmGetList(handle, out pnProcInfoNeeded, ref pnProcInfo, null, ref lpdwRebootReasons);
                switch (res)
                {
                    case ERROR_MORE_DATA:
                        var processInfo = new RM_PROCESS_INFO[pnProcInfoNeeded];
                        // On input, pnProcInfo gives the buffer length; on success, it holds the
                        // number of entries filled, which bounds the loop. Any other result from
                        // the second call yields nothing.
                        pnProcInfo = pnProcInfoNeeded;
                        if (RmGetList(handle, out pnProcInfoNeeded, ref pnProcInfo, processInfo, ref lpdwRebootReasons) == ERROR_SUCCESS)
                        {
                            for (var i = 0; i < pnProcInfo; i++)
                            {
                                Process proc = null;
                                try
                                {
                                    // A process may have exited since the list was taken, so a
                                    // failed lookup is skipped instead of ending the enumeration.
                                    proc = Process.GetProcessById(processInfo[i].Process.dwProcessId);
                                }
                                catch (Exception)
                                {
                                    // ignore..
                                }

                                if (proc != null)
                                {
                                    yield return proc;
                                }
                            }
                        }
                        break;

                    case ERROR_SUCCESS:
                        break;

                    default:
                        break;
                }
            }
            finally
            {
                // Runs only when enumeration completes or the enumerator is disposed, so callers
                // must finish or dispose it to release the session.
                RmEndSession(handle);
            }
        }

    }
}
