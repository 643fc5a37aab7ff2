/*
 * Runs ProfileFormat.exe against a temp home whose local and roaming settings folders exist, and
 * answers its dialogs by keyboard. Confirming deletes both folders, the default button keeps them,
 * and a running process named nextcloud makes it warn and keep them.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 設定初期化（ProfileFormat.exe）: 一時ホームの設定フォルダで本物の exe を動かす
    /// </summary>
    public class ProfileFormatTests : IDisposable
    {
        private const string Ask = "つなぐクラウド設定初期化ツール";

        private readonly string home = Desktop.NewFolder();
        private readonly string localAppData;
        private readonly string appData;
        private readonly Process app;

        public ProfileFormatTests()
        {
            localAppData = Path.Combine(home, "local", "つなぐクラウド");
            appData = Path.Combine(home, "roaming", "つなぐクラウド");
            Directory.CreateDirectory(localAppData);
            Directory.CreateDirectory(appData);
            // Pointing XDG_DATA_HOME and XDG_CONFIG_HOME at the temp home makes Mono resolve the
            // exe's local and roaming application data folders to the two created above.
            app = Desktop.Start("ProfileFormat.exe", "", home,
                "XDG_DATA_HOME", Path.Combine(home, "local"), "XDG_CONFIG_HOME", Path.Combine(home, "roaming"));
        }

        public void Dispose()
        {
            Desktop.Kill(app);
        }

        [Fact]
        public void Confirm_DeletesBothFoldersAndSaysDone()
        {
            // Return alone hits the default button, which cancels; shift+Tab first moves focus to
            // the confirming one.
            Desktop.Press(Desktop.WaitWindow(Ask), "shift+Tab", "Return");
            string done = Desktop.WaitWindow("つなぐクラウド初期化ツール");

            Assert.False(Directory.Exists(localAppData));
            Assert.False(Directory.Exists(appData));
            Desktop.Press(done, "Return");
            Assert.True(app.WaitForExit(10000));
        }

        [Fact]
        public void DefaultButtonCancels_KeepsFolders()
        {
            Desktop.Press(Desktop.WaitWindow(Ask), "Return");

            Assert.True(app.WaitForExit(10000));
            Assert.True(Directory.Exists(localAppData));
            Assert.True(Directory.Exists(appData));
        }

        [Fact]
        public void NextcloudRunning_WarnsAndKeepsFolders()
        {
            // Mono のプロセス名は実行ファイル（ランタイム）の名前なので、nextcloud という名前のランタイムで代役を動かす
            string runtime = Path.Combine(home, "nextcloud");
            // Copying the running Mono binary under the name nextcloud gives the launched process
            // that name.
            File.Copy(Process.GetCurrentProcess().MainModule.FileName, runtime);
            Process nextcloud = Process.Start(runtime, Path.Combine(Desktop.Bin, "nextcloud.exe"));
            try
            {
                string ask = Desktop.WaitWindow(Ask);
                // Waiting for its window ensures it is running before deletion is confirmed.
                Desktop.WaitWindow("つなぐクラウド");
                Desktop.Press(ask, "shift+Tab", "Return");
                // The warning reuses the confirm title, so the confirm window is excluded to pick
                // the new one.
                string warning = Desktop.WaitWindow(Ask, ask);

                Assert.True(Directory.Exists(localAppData));
                Assert.True(Directory.Exists(appData));
                Desktop.Press(warning, "Return");
                Assert.True(app.WaitForExit(10000));
            }
            finally
            {
                Desktop.Kill(nextcloud);
            }
        }
    }
}
