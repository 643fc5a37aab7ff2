/*
 * Finds the processes that hold a given file open by asking the Windows Restart Manager.
 * GetProcessesLockingFile opens a session, registers the single file, queries the affected process
 * list in two calls (size first, then data) and turns each process id into a Process object. The
 * session is always ended in a finally block, even when a later step throws. The structs and enum
 * mirror the native Restart Manager layouts so RmGetList can fill the array directly.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace Setup
{
    /// <summary>
    /// Prozesse finden, die einen Lock aud eine Datei haben.
    /// Unabhängig von der Windows Versionist nur die Windows Restart-Manager dafür zuständig.
    /// Also für Windows Vista/2008 an aufwärts.
    /// In früheren Versionen muss man selber zu Fuß über die API und NTDLL-Aufrufe lösen.
    /// </summary>
    public class RestartManager
    {
        [DllImport("rstrtmgr.dll", CharSet = CharSet.Unicode)]
        private static extern int RmStartSession(out uint pSessionHandle, int dwSessionFlags,
            string strSessionKey);
        [DllImport("rstrtmgr.dll")]
        private static extern int RmEndSession(uint pSessionHandle);

        [DllImport("rstrtmgr.dll", CharSet = CharSet.Unicode)]
        private static extern int RmRegisterResources(uint pSessionHandle,
            UInt32 nFiles,
            string[] rgsFilenames,
            UInt32 nApplications,
            [In] RM_UNIQUE_PROCESS[] rgApplications,
            UInt32 nServices,
            string[] rgsServiceNames);

        const int CCH_RM_SESSION_KEY = 32;

        /// <summary>
        /// Field order and fixed string sizes must match the native structure exactly, otherwise
        /// RmGetList writes into the wrong fields.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct RM_PROCESS_INFO
        {
            public RM_UNIQUE_PROCESS Process;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]// RM_MAX_APP_NAME + 1
            public string strAppName;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]// RM_MAX_SVC_NAME + 1
            public string strServiceShortName;

            public RM_APP_TYPE ApplicationType;
            public uint AppStatus;
            public uint TSSessionId;
            [MarshalAs(UnmanagedType.Bool)]
            public bool bRestartable;
        }

        /// <summary>
        /// A process is identified by id plus start time, so a reused id belonging to a later
        /// process is not confused with the original.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct RM_UNIQUE_PROCESS
        {
            public int dwProcessId;
            public System.Runtime.InteropServices.ComTypes.FILETIME ProcessStartTime;
        }

        /// <summary>
        /// Values match the native application type codes returned in ApplicationType.
        /// </summary>
        private enum RM_APP_TYPE
        {
            RmUnknownApp = 0,
            RmMainWindow = 1,
            RmOtherWindow = 2,
            RmService = 3,
            RmExplorer = 4,
            RmConsole = 5,
            RmCritical = 1000
        }

        /// <summary>
        /// Called with a null array it only reports the needed count in pnProcInfoNeeded; with an
        /// array it fills it and sets pnProcInfo to the count written.
        /// </summary>
        [DllImport("rstrtmgr.dll")]
        static extern int RmGetList(uint dwSessionHandle,
            out uint pnProcInfoNeeded,
            ref uint pnProcInfo,
            [In, Out] RM_PROCESS_INFO[] rgAffectedApps,
            ref uint lpdwRebootReasons);


        /// <summary>
        /// Find out what process(es) have a lock on the specified file.
        /// </summary>
        /// <param name="path">Path of the file.</param>
        /// <returns>Processes locking the file</returns>
        /// <remarks>See also:
        /// http://msdn.microsoft.com/en-us/library/windows/desktop/aa373661(v=vs.85).aspx
        /// http://wyupdate.googlecode.com/svn-history/r401/trunk/update/FileUtil.cs
        /// http://stackoverflow.com/questions/317071/how-do-i-find-out-which-process-is-locking-a-file-using-net
        ///
        /// </remarks>
        public static List<Process> GetProcessesLockingFile(string path)
        {
            uint handle;

            // A fresh GUID string is used as the session key so concurrent sessions do not
            // collide.
            string key = Guid.NewGuid().ToString();
            int res = RmStartSession(out handle, 0, key);
            if (res != 0)
                throw new Exception("Could not start Restart Manager session.");

            try
            {
                string[] resources = new string[] { path };
                // Only the one file is registered; no applications or services are passed.
                res = RmRegisterResources(handle, (uint)resources.Length, resources, 0, null, 0, null);

                uint pnProcInfo = 0;
                uint pnProcInfoNeeded = 0;
                uint lpdwRebootReasons = 0;

                // First call with no array, to learn how many entries are needed.
                RmGetList(handle, out pnProcInfoNeeded, ref pnProcInfo, null, ref lpdwRebootReasons);

                RM_PROCESS_INFO[] processInfo = new RM_PROCESS_INFO[pnProcInfoNeeded];
                // The capacity passed in must equal the array length so RmGetList knows how many
                // entries it may write.
                pnProcInfo = pnProcInfoNeeded;

                RmGetList(handle, out pnProcInfoNeeded, ref pnProcInfo, processInfo, ref lpdwRebootReasons);

                List<Process> processes = new List<Process>();
                // pnProcInfo holds the count actually written by the second call, which can differ
                // from the first count; an empty list means no process holds the file.
                for (int i = 0; i < pnProcInfo; i++)
                {
                    try
                    {
                        // A process that exited after the query makes GetProcessById throw; it is
                        // skipped.
                        processes.Add(Process.GetProcessById(processInfo[i].Process.dwProcessId));
                    }
                    catch { }
                }
                return processes;
            }
            finally
            {
                // Ends the session on success and on exceptions alike.
                RmEndSession(handle);
            }
        }
    }
}
