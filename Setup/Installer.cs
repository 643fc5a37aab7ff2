/*
 * Drives install and uninstall of one fixed application through an InstallerFunction built from
 * the product's constants. Install runs its steps in order and throws a typed exception at the
 * first step that reports failure, leaving earlier steps in effect. UnInstall checks for the
 * running program, then removes shortcuts, files and the uninstall registry entry. Both rely on
 * the embedded module_zip resource: install extracts it and uninstall deletes exactly the files it
 * lists.
 */
namespace Setup
{
    class Installer
    {
        /// <summary>
        /// Holds every product constant and the derived install folder; all steps below go through
        /// it.
        /// </summary>
        private InstallerFunction inst;

        public Installer()
        {
            // インストーラー処理系初期化
            inst = new InstallerFunction(
                "{C344130D-7FF1-440F-BDA7-0269B428A75F}",   // APPGUID
                "つなぐおもい株式会社",                        // CompanyDispName
                "britevan",                                  // CompanyName
                "https://www.britevan.example/",             // CompanyURL
                "つなぐクラウド",                                  // AppDispName
                "279Cloud",                                   // AppName
                "nextcloud.exe",							// AppExeName
                "",		           					        // ServiceName なし
                ""	                 						// ServiceExeName なし
                );
        }

        /// <summary>
        /// The path is InstallPath plus the file name, i.e. Program
        /// Files\CompanyName\AppName\nextcloud.exe as built by InstallerFunction.
        /// </summary>
        public void InstallAppExec()
        {
            // 更新後にインストール済みのアプリを再起動
            System.Diagnostics.Process.Start(inst.GetInstallAppPath("nextcloud.exe"));
        }

        public void WinRefresh()
        {
            // ショートカット作成後 Windows11タスクバー 最近使用したファイル表示 修正用  修正後処理で使用
            inst.WinStartMenuRefresh();
        }

        public void Install()
        {
            // 製品Verチェック 確認不要バージョンならインストール不要のため例外
            if (!inst.VersionCheck())
                throw new VersionException();

            // プロセス存在チェック 起動中であればプロセス終了を促すため例外
            if (!inst.ProcessCheck("nextcloud.exe"))
                throw new ProcessException();

            // ファイルインストール
            if (!inst.FileInstall(Properties.Resources.module_zip))
                throw new InstallException();

            // スタートメニューショートカット作成
            if (!inst.CreateStartmenuShortcut("nextcloud.exe", "つなぐクラウド.lnk"))
                throw new InstallException();
            // Each shortcut targets a file extracted by FileInstall, so these calls must come
            // after it.
            if (!inst.CreateStartmenuShortcut("Updater.exe", "つなぐクラウド更新確認.lnk"))
                throw new InstallException();
            if (!inst.CreateStartmenuShortcut("ProfileFormat.exe", "つなぐクラウド設定初期化ツール.lnk"))
                throw new InstallException();

            // The returned value is not checked; only an exception thrown while writing the .url
            // file stops the install here.
            inst.CreateStartmenuWebSiteShortcut();

            // The registry entry is written last because its EstimatedSize is measured from the
            // installed folder; a failure here leaves files and shortcuts in place.
            if (!inst.WriteInstallRegistry())
                throw new InstallException();
        }

        public void UnInstall()
        {
            // プロセス存在チェック起動中であればプロセス終了を促すため例外
            if (!inst.ProcessCheck("nextcloud.exe"))
                throw new ProcessException();

            // スタートメニューショートカット削除

            inst.DeleteStartmenuShortcut("つなぐクラウド.lnk");
            // Missing shortcut files are skipped, and the shared shortcut folder is removed only
            // after it holds no files or subfolders.
            inst.DeleteStartmenuShortcut("つなぐクラウド更新確認.lnk");
            inst.DeleteStartmenuShortcut("つなぐクラウド設定初期化ツール.lnk");

            // ファイルアンインストール
            if (!inst.FileUnInstall(Properties.Resources.module_zip))
                throw new InstallException();


            // アンインストーラー情報削除

            if (!inst.DeleteInstallRegistry())
                throw new InstallException();
        }
    }
}
