/*
 * Tests Setup.exe end to end on the display, installing into work/britevan/279Cloud, and calls
 * Installer and InstallerFunction directly for the launch, version and extraction rules. Registry
 * state lives in the per-process Mono registry, and every process launched through Start is killed
 * in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Microsoft.Win32;
using Setup;
using Xunit;

namespace Tests
{
    /// <summary>
    /// インストール・更新インストール・アンインストール（Setup.exe）と、その下の規則
    /// </summary>
    public class SetupTests : IDisposable
    {
        private const string Title = "つなぐクラウドセットアップ";
        /// <summary>
        /// Uninstall entry whose DisplayVersion feeds the version check and which uninstalling
        /// removes.
        /// </summary>
        private const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C344130D-7FF1-440F-BDA7-0269B428A75F}";

        // Mono では ProgramFiles が "" のため、作業フォルダの britevan/279Cloud にインストールされる
        private readonly string work = Desktop.NewFolder();
        private readonly string installed;
        private readonly List<Process> started = new List<Process>();

        public SetupTests()
        {
            installed = Path.Combine(work, "britevan", "279Cloud");
        }

        public void Dispose()
        {
            started.ForEach(Desktop.Kill);
        }

        private void Start(string exe, string args)
        {
            started.Add(Desktop.Start(exe, args, work));
        }

        private string[] InstalledFiles()
        {
            return Directory.GetFiles(installed).Select(Path.GetFileName).OrderBy(name => name, StringComparer.Ordinal).ToArray();
        }

        private static ZipArchive Module()
        {
            // Opens the module archive embedded in Setup's resources, whose entries define the
            // expected installed files.
            return new ZipArchive(new MemoryStream(Setup.Properties.Resources.module_zip));
        }

        [Fact]
        public void Install_ThroughLicense_PutsModuleFilesAndUninstaller()
        {
            Start("Setup.exe", "");
            string main = Desktop.WaitWindow(Title);
            Desktop.Press(main, "Return");
            // 最後までスクロールしてから「同意する」
            Desktop.Press(Desktop.WaitWindow("つなぐクラウド 使用許諾契約"), "ctrl+End", "Tab", "Return");
            // A second window with the setup title, not the first one, marks the end of the
            // install before files are checked.
            Desktop.WaitWindow(Title, main);

            string[] expected;
            using (var zip = Module())
                expected = zip.Entries.Select(entry => entry.Name).Concat(new[] { "UnInstall.exe" }).OrderBy(name => name, StringComparer.Ordinal).ToArray();
            Assert.Equal(expected, InstalledFiles());
        }

        [Fact]
        public void UpdateInstall_WhileAppRuns_RefusesAfterRetries()
        {
            Directory.CreateDirectory(installed);
            File.Copy(Path.Combine(Desktop.Bin, "nextcloud.exe"), Path.Combine(installed, "nextcloud.exe"));
            // The copied exe runs from the install folder, so the update run finds it running.
            Start(Path.Combine(installed, "nextcloud.exe"), "");
            Desktop.WaitWindow("つなぐクラウド");

            var watch = Stopwatch.StartNew();
            Start("Setup.exe", "/Update");
            string refused = Desktop.WaitWindow("OK");

            // 0.5 秒おきに 10 回待ってから断る
            Assert.True(watch.Elapsed >= TimeSpan.FromSeconds(5));
            // Only the running exe remains, so nothing was unpacked.
            Assert.Equal(new[] { "nextcloud.exe" }, InstalledFiles());

            // 失敗は終了コードで呼び出し元（管理者権限で再起動した元のインスタンス）に返す
            Desktop.Press(refused, "Return");
            Assert.True(started.Last().WaitForExit(30000));
            Assert.Equal(1, started.Last().ExitCode);
        }

        [Fact]
        public void UpdateInstall_WithoutAdminWhenElevatedRunFails_NeitherStartsAppNorSaysDone()
        {
            Directory.CreateDirectory(installed);
            File.Copy(Path.Combine(Desktop.Bin, "nextcloud.exe"), Path.Combine(installed, "nextcloud.exe"));
            // Setup.exe is copied into work because the command below runs it by a path relative
            // to there.
            File.Copy(Path.Combine(Desktop.Bin, "Setup.exe"), Path.Combine(work, "Setup.exe"));

            // 管理者でない利用者で起動する（Mono では管理者権限での再起動が mono /Update となり失敗する）
            Start("/usr/bin/setpriv", "--reuid=65534 --regid=65534 --clear-groups mono Setup.exe /u");
            Assert.True(started.Last().WaitForExit(30000));
            // Exiting with code 0 within 30 seconds while no key is sent shows that no modal
            // message held it open.
            Assert.Equal(0, started.Last().ExitCode);
        }

        [Fact]
        public void InstallAppExec_StartsTheInstalledApp()
        {
            Directory.CreateDirectory(installed);
            File.Copy(Path.Combine(Desktop.Bin, "nextcloud.exe"), Path.Combine(installed, "nextcloud.exe"));
            // Installer resolves britevan/279Cloud against the current directory, so that
            // directory must be work.
            Environment.CurrentDirectory = work;

            new Installer().InstallAppExec();
            started.Add(Desktop.WaitProcess("britevan/279Cloud/nextcloud.exe"));
        }

        [Fact]
        public void Uninstall_RemovesZipFilesAndRegistryKey()
        {
            using (var zip = Module())
                zip.ExtractToDirectory(installed);
            File.Copy(Path.Combine(Desktop.Bin, "Setup.exe"), Path.Combine(installed, "UnInstall.exe"));
            // user.txt is not in the archive, so uninstalling must leave it.
            File.WriteAllText(Path.Combine(installed, "user.txt"), "");
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(UninstallKey))
                key.SetValue("DisplayVersion", "1.0.0.0");

            Start(Path.Combine(installed, "UnInstall.exe"), "/UnInstall");
            Desktop.WaitWindow("OK");

            Assert.Equal(new[] { "UnInstall.exe", "user.txt" }, InstalledFiles());
            Assert.Null(Registry.LocalMachine.OpenSubKey(UninstallKey));
        }

        private static InstallerFunction Function()
        {
            // Only the GUID, the folder names and the exe name are set, matching the paths used
            // above.
            return new InstallerFunction("{C344130D-7FF1-440F-BDA7-0269B428A75F}", "", "britevan", "", "", "279Cloud", "nextcloud.exe", "", "");
        }

        [Theory]
        [InlineData("9.0.0.0", false)]  // 新しい版が入っている
        [InlineData("1.0.0.0", true)]   // 同じ版
        [InlineData("0.9.0.0", true)]   // 古い版
        [InlineData(null, true)]        // 入っていない
        public void VersionCheck_RefusesOnlyANewerInstalledVersion(string installedVersion, bool expected)
        {
            // Passing false makes the delete a no-op when the key is absent; clearing first
            // isolates each case from earlier tests.
            Registry.LocalMachine.DeleteSubKeyTree(UninstallKey, false);
            if (installedVersion != null)
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(UninstallKey))
                    key.SetValue("DisplayVersion", installedVersion);

            Assert.Equal(expected, Function().VersionCheck());
            Registry.LocalMachine.DeleteSubKeyTree(UninstallKey, false);
        }

        [Fact]
        public void FileInstall_RefusesAnEntryThatLeavesTheInstallFolder()
        {
            var zip = new MemoryStream();
            // Disposing the archive at the end of the using writes its central directory, so
            // ToArray returns a complete zip.
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            using (var writer = new StreamWriter(archive.CreateEntry("../outside.txt").Open()))
                writer.Write("x");
            Environment.CurrentDirectory = work;

            Assert.False(Function().FileInstall(zip.ToArray()));
            // From britevan/279Cloud, ../outside.txt would land in britevan.
            Assert.False(File.Exists(Path.Combine(work, "britevan", "outside.txt")));
        }
    }
}
