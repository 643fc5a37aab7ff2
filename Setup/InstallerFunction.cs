/*
 * Performs the individual install steps for one product: version comparison against the uninstall
 * registry entry, detection of processes holding the main executable, zip extraction into Program
 * Files\CompanyName\AppName, Start menu and desktop shortcuts, uninstall registry values, file
 * associations and optional Windows service control. Every path is derived from InstallPath, which
 * the constructor fixes once. Most public steps catch exceptions and return false, leaving the
 * caller to decide what to throw. The version written by WriteInstallRegistry is the value
 * VersionCheck reads back on the next run.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.IO.Compression;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.ServiceProcess;
using Microsoft.Win32;

namespace Setup
{
    class InstallerFunction
    {
        private const string UNINSTALLER = "UnInstall.exe";
        private const string UNINSTALLER_PARAM = "/UnInstall";

        /// <summary>
        /// Version of the running setup assembly; it is stored as DisplayVersion and compared
        /// against it on a later install.
        /// </summary>
        private System.Version MyVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;

        /// <summary>
        /// Read-only alias of InstallPath; assignments to it have no effect.
        /// </summary>
        private string InstalledPath
        {
            get { return InstallPath; }
            set { }
        }

        private string AppGUID = string.Empty;
        private string CompanyDispName = string.Empty;
        private string CompanyName = string.Empty;
        private string CompanyURL = string.Empty;
        private string AppDispName = string.Empty;
        private string AppName = string.Empty;
        private string AppExeName = string.Empty;
        private string ServiceName = string.Empty;
        private string ServiceExeName = string.Empty;

        private string InstallPath = string.Empty;
        private string UnInstallerExeName = string.Empty;
        private string UnInstallerParam = string.Empty;
        private string InstalledUnInstallCommand = string.Empty;

        public InstallerFunction(
            string AppGUID,
            string CompanyDispName,
            string CompanyName,
            string CompanyURL,
            string AppDispName,
            string AppName,
            string AppExeName,
            string ServiceName,
            string ServiceExeName
        )
        {
            this.AppGUID = AppGUID;
            this.CompanyDispName = CompanyDispName;
            this.CompanyName = CompanyName;
            this.CompanyURL = CompanyURL;
            this.AppDispName = AppDispName;
            this.AppName = AppName;
            this.AppExeName = AppExeName;
            this.ServiceName = ServiceName;
            this.ServiceExeName = ServiceExeName;

            // 固定値処理
            this.InstallPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), CompanyName, AppName);
            this.UnInstallerExeName = UNINSTALLER;
            this.UnInstallerParam = UNINSTALLER_PARAM;
        }

        public string GetInstallAppPath(string FileName)
        {
            return Path.Combine(this.InstallPath, FileName);
        }

        public void WinStartMenuRefresh()
        {
            StartMenuRefresh.Refresh();
        }

        //--------------------------------------

        public bool VersionCheck()
        {
            // The key name is the uninstall path plus AppGUID, the same key WriteInstallRegistry
            // creates and DeleteInstallRegistry removes.
            using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(string.Format(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0}", AppGUID)))
            {
                if (regKey == null) // 最初のインストール
                    return true;

                try
                {
                    // A missing DisplayVersion makes ToString throw and an unparsable one makes
                    // the Version constructor throw; both land in the catch and allow the install.
                    string InstalledVersion = regKey.GetValue("DisplayVersion").ToString();
                    System.Version VersionObj = new System.Version(InstalledVersion);

                    return (String.IsNullOrEmpty(InstalledVersion) || VersionObj <= MyVersion);

                }
                catch
                {
                    return true;
                }
            }
        }

        public bool ProcessCheck(string ExeName)
        {
            if (String.IsNullOrEmpty(InstalledPath))
                return true;

            // Asks the Restart Manager which processes hold the file; true only when that list is
            // empty. Exceptions from the session start are not caught here.
            return (RestartManager.GetProcessesLockingFile(Path.Combine(InstalledPath, ExeName)).Count < 1);
        }

        //--------------------------------------

        private bool IsServiceExists()
        {
            // Serviceの存在確認は ServiceControllerでやる
            ServiceController[] services = ServiceController.GetServices();

            foreach (ServiceController srv in services)
            {
                // Exact, case-sensitive comparison against the service key name, not the display
                // name.
                if (srv.ServiceName == ServiceName)
                    return true;
            }

            return false;
        }

        public bool ServiceStop()
        {
            if (!IsServiceExists())
                return true;

            ServiceController controller = new ServiceController(ServiceName, ".");

            try
            {
                if (controller.Status == ServiceControllerStatus.Running)
                {
                    // WaitForStatus without a timeout blocks until the service reports Stopped.
                    controller.Stop();
                    controller.WaitForStatus(ServiceControllerStatus.Stopped);
                }
            }
            catch
            {
                return false;
            }

            return true;
        }
        public bool ServiceStart()
        {
            // There is no existence check here; reading Status for an unknown service throws,
            // which the catch turns into false.
            ServiceController controller = new ServiceController(ServiceName, ".");

            try
            {
                if (controller.Status == ServiceControllerStatus.Stopped)
                {
                    controller.Start();
                    controller.WaitForStatus(ServiceControllerStatus.Running);
                }
            }
            catch
            {
                return false;
            }

            return true;
        }
        public bool ServiceInstall()
        {
            if (IsServiceExists())
                return true;

            try
            {
                System.Diagnostics.Process Prc = new System.Diagnostics.Process();
                Prc.StartInfo.FileName = Path.Combine(this.InstallPath, this.ServiceExeName);
                Prc.StartInfo.WorkingDirectory = this.InstallPath;
                // The service executable is run with "/i" to install itself, and "/u" below to
                // remove itself; only a failure to start the process yields false, its exit code
                // is not read.
                Prc.StartInfo.Arguments = "/i";
                Prc.Start();
                Prc.WaitForExit();
            }
            catch
            {
                return false;
            }

            return true;
        }
        public bool ServiceUnInstall()
        {
            if (!IsServiceExists())
                return true;

            try
            {
                System.Diagnostics.Process Prc = new System.Diagnostics.Process();
                Prc.StartInfo.FileName = Path.Combine(this.InstallPath, this.ServiceExeName);
                Prc.StartInfo.WorkingDirectory = this.InstallPath;
                Prc.StartInfo.Arguments = "/u";
                Prc.Start();
                Prc.WaitForExit();
            }
            catch
            {
                return false;
            }

            return true;
        }

        //--------------------------------------

        public bool FileInstall(byte[] zipBytes)
        {
            try
            {
                if (!Directory.Exists(this.InstallPath))
                    Directory.CreateDirectory(this.InstallPath);

                // Extraction overwrites existing files, so an update replaces the previous module
                // files in place.
                UnZip(this.InstallPath, zipBytes);

                // アンインストーラー配置
                File.Copy(Assembly.GetExecutingAssembly().Location,
                    Path.Combine(this.InstallPath, this.UnInstallerExeName), true);
            }
            catch
            {
                return false;
            }

            return true;
        }
        public bool FileUnInstall(byte[] zipBytes)
        {
            if (String.IsNullOrEmpty(InstalledPath))
                return true;
            try
            {
                // Only files named in the zip are deleted, so files added later in the folder,
                // including UnInstall.exe, stay; the install folder itself is never removed.
                ZipEntryFileDelete(InstalledPath, zipBytes);
                DeleteEmptyDirectories(InstalledPath);
            }
            catch
            {
                return false;
            }

            return true;
        }

        private void DeleteEmptyDirectories(string rootPath)
        {
            foreach (string dir in Directory.GetDirectories(rootPath))
            {
                try
                {
                    // Children are pruned first so a parent emptied by that pruning is deleted in
                    // the same pass; errors on one directory are swallowed so the rest are still
                    // tried.
                    DeleteEmptyDirectories(dir); // 再帰処理
                    if (Directory.GetFiles(dir).Length == 0 && Directory.GetDirectories(dir).Length == 0)
                    {
                        Directory.Delete(dir);
                    }
                }
                catch
                {
                }
            }
        }

        //--------------------------------------


        private void UnZip(string FilePath, byte[] zipBytes)
        {
            using (var ms = new MemoryStream(zipBytes))
            using (var archive = new ZipArchive(ms, ZipArchiveMode.Read))
            {
                foreach (var entry in archive.Entries)
                {
                    // Each entry name is resolved to a full path and must still begin with the
                    // full install folder path, otherwise an IOException aborts the extraction and
                    // FileInstall returns false.
                    string destinationPath = Path.GetFullPath(Path.Combine(FilePath, entry.FullName));
                    string fileOutputPath = Path.GetFullPath(FilePath);

                    if (!destinationPath.StartsWith(fileOutputPath, StringComparison.OrdinalIgnoreCase))
                        throw new IOException("不正なパスが含まれています");

                    // Directory entries have a FullName ending in a separator and an empty Name.
                    if (string.IsNullOrEmpty(entry.Name)) // ディレクトリ
                    {
                        Directory.CreateDirectory(destinationPath);
                    }
                    else // ファイル
                    {
                        string dir = Path.GetDirectoryName(destinationPath);
                        // Parent folders are created before writing because an archive may list
                        // files without separate directory entries.
                        if (!string.IsNullOrEmpty(dir))
                            Directory.CreateDirectory(dir);

                        using (Stream entryStream = entry.Open())
                        using (FileStream outputFileStream = new FileStream(destinationPath, FileMode.Create, FileAccess.Write))
                        {
                            entryStream.CopyTo(outputFileStream);
                        }
                    }
                }
            }
        }

        private void ZipEntryFileDelete(string FilePath, byte[] zipBytes)
        {
            using (var ms = new MemoryStream(zipBytes))
            using (var archive = new ZipArchive(ms, ZipArchiveMode.Read))
            {
                foreach (var entry in archive.Entries)
                {
                    string destinationPath = Path.GetFullPath(Path.Combine(FilePath, entry.FullName));
                    string fileOutputPath = Path.GetFullPath(FilePath);

                    if (!destinationPath.StartsWith(fileOutputPath, StringComparison.OrdinalIgnoreCase))
                        throw new IOException("不正なパスが含まれています");

                    // Directory entries are skipped; empty folders are handled afterwards by
                    // DeleteEmptyDirectories.
                    if (!string.IsNullOrEmpty(entry.Name))
                    {
                        if (File.Exists(destinationPath))
                            File.Delete(destinationPath);
                    }
                }
            }
        }


        //--------------------------------------

        public void WriteFile(string FilePath, string data)
        {
            if (File.Exists(FilePath))
                File.Delete(FilePath);

            // Encoding.UTF8 writes a byte order mark at the start of the file.
            using (StreamWriter SW = new StreamWriter(FilePath, false, Encoding.UTF8))
                SW.Write(data);
        }

        public void WriteFile(string FilePath, byte[] data)
        {
            if (File.Exists(FilePath))
                File.Delete(FilePath);

            // FileMode.Create truncates any existing file, so the prior delete only matters when
            // the file cannot be truncated in place.
            using (FileStream FS = new FileStream(FilePath, FileMode.Create))
                FS.Write(data, 0, data.Length);
        }

        //--------------------------------------

        public bool WriteInstallRegistry()
        {
            try
            {
                // コントロールパネル アンインストールプログラムにて自アプリのアンインストーラーを起動するようにレジストリ設定
                using (RegistryKey regKey = Registry.LocalMachine.CreateSubKey(string.Format(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0}", AppGUID)))
                {
                    regKey.SetValue("DisplayName", AppDispName);
                    // Quoted uninstaller path followed by /UnInstall, e.g. "C:\Program
                    // Files\Co\App\UnInstall.exe" /UnInstall.
                    regKey.SetValue("UninstallString", string.Format("\"{0}\" {1}", Path.Combine(InstallPath, UNINSTALLER), UNINSTALLER_PARAM));
                    regKey.SetValue("DisplayIcon", System.IO.Path.Combine(InstallPath, AppExeName));
                    // NoModify set to 1 tells Programs and Features to show no Change option for
                    // this entry.
                    regKey.SetValue("NoModify", 1);
                    regKey.SetValue("Publisher", CompanyDispName);
                    regKey.SetValue("URLInfoAbout", CompanyURL);
                    regKey.SetValue("DisplayVersion", MyVersion.ToString());
                    regKey.SetValue("InstallPath", InstallPath);
                    // EstimatedSize is read as kilobytes; GetDirectorySize throws if InstallPath
                    // does not exist yet, which returns false.
                    regKey.SetValue("EstimatedSize", (int)GetDirectorySize(new DirectoryInfo(InstallPath)));
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool DeleteInstallRegistry()
        {
            try
            {
                string RegPath = string.Format(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0}", AppGUID);
                // Opened only to test existence; when the key is absent the method still returns
                // true.
                using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(RegPath, true))
                {
                    if (regKey != null)
                    {
                        Registry.LocalMachine.DeleteSubKeyTree(RegPath);
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        //--------------------------------------

        public long GetDirectorySize(DirectoryInfo dirInfo)
        {
            // Adds the file lengths in this folder to the value returned for each subfolder, then
            // integer-divides by 1024; a folder with 3000 bytes of files and no subfolders gives
            // 2.
            long size = 0;
            FileInfo[] fileInfo = dirInfo.GetFiles();
            DirectoryInfo[] childDirInfo = dirInfo.GetDirectories();

            foreach (FileInfo fi in fileInfo)
                size += fi.Length;
            foreach (DirectoryInfo di in childDirInfo)
                size += GetDirectorySize(di);

            return size / 1024;
        }

        //--------------------------------------

        public bool CreateStartmenuShortcut(string FileName, string lnkName)
        {
            // Shortcuts go into the all-users Programs folder under a CompanyName subfolder,
            // created on first use.
            string LinkFilePath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms), CompanyName);

            if (!Directory.Exists(LinkFilePath))
                Directory.CreateDirectory(LinkFilePath);

            return CreateShortcut(FileName, LinkFilePath, lnkName);
        }
        public bool CreateStartmenuWebSiteShortcut()
        {
            string LinkFilePath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms), CompanyName);
            if (!System.IO.Directory.Exists(LinkFilePath))
                System.IO.Directory.CreateDirectory(LinkFilePath);

            // Internet shortcut files use an INI layout with a [InternetShortcut] section and a
            // URL key.
            string content =
                "[InternetShortcut]" + Environment.NewLine +
                "URL=https://www.britevan.example/";

            System.IO.File.WriteAllText(System.IO.Path.Combine(LinkFilePath, "britevanHP.url"), content);
            // Always true; a write failure surfaces as an exception rather than false.
            return true;
        }
        public bool CreateDesktopShortcut(string FileName, string lnkName)
        {
            string LinkFilePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory);

            return CreateShortcut(FileName, LinkFilePath, lnkName);
        }
        public bool CreateShortcut(string FileName, string DestDirPath, string lnkName)
        {
            try
            {
                string LinkFilePath = Path.Combine(DestDirPath, lnkName);
                string TargetPath = Path.Combine(this.InstallPath, FileName);

                dynamic shell = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8"))); // WScript.Shell
                var lnk = shell.CreateShortcut(LinkFilePath);
                lnk.TargetPath = TargetPath;
                // ",0" selects the first icon in the target executable.
                lnk.IconLocation = TargetPath + ",0";
                lnk.Save();

                // リリース
                Marshal.FinalReleaseComObject(lnk);
                Marshal.FinalReleaseComObject(shell);

                return true;
            }
            catch
            {
                return false;
            }
        }

        //--------------------------------------

        public void DeleteStartmenuShortcut(string lnkName)
        {
            string LinkFilePath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms), CompanyName);
            string DelFileName = System.IO.Path.Combine(LinkFilePath, lnkName);

            if (System.IO.File.Exists(DelFileName))
                System.IO.File.Delete(DelFileName);

            // The folder is removed only when nothing at all remains in it, so other shortcuts
            // keep it alive.
            if (System.IO.Directory.Exists(LinkFilePath) && System.IO.Directory.GetFiles(LinkFilePath).Length == 0 && System.IO.Directory.GetDirectories(LinkFilePath).Length == 0)
                System.IO.Directory.Delete(LinkFilePath);
        }
        public void DeleteDesktopShortcut(string lnkName)
        {
            string LinkFilePath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory), lnkName);

            if (System.IO.File.Exists(LinkFilePath))
                System.IO.File.Delete(LinkFilePath);
        }

        //--------------------------------------

        public void RegExt(string Extension, string ExeName, string Description)
        {
            AppConnection appConnection = new AppConnection();
            string AppPath = System.IO.Path.Combine(InstallPath, ExeName);

            // AppName is passed so AppConnection builds the ProgID AppName plus ".0"; UnRegExt
            // passes the same value to remove it.
            appConnection.RegApp(Extension, this.AppName, Description, AppPath);
        }

        public void UnRegExt(string Extension)
        {
            AppConnection appConnection = new AppConnection();
            appConnection.UnRegApp(Extension, this.AppName);
        }
    }
}
