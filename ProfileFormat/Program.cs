/*
 * Resets an application's settings by deleting its folders under the local and roaming
 * application-data directories, once the user confirms. The process check and deletion run only
 * when at least one folder exists. Deletion stops early if a process with the checked name is
 * running. The completion message appears whenever the user confirmed and no process blocked it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace ProfileFormat
{
    static class Program
    {
        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            string appName = "つなぐクラウド";
            string localAppDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), appName);
            // Both paths end in the same folder name; only their base directory differs.
            string appDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), appName);

            // Button2 (Cancel) is the default, so pressing Enter exits without deleting anything.
            if (DialogResult.OK != MessageBox.Show(string.Format("{0}の設定を初期化します。よろしですか？", appName),
                                                    "つなぐクラウド設定初期化ツール",
                                                    MessageBoxButtons.OKCancel,
                                                    MessageBoxIcon.Asterisk,
                                                    MessageBoxDefaultButton.Button2)) {
                return;
            }

            if (Directory.Exists(localAppDataPath) || Directory.Exists(appDataPath)) {
                // The name is matched without the ".exe" extension.
                Process[] processes = Process.GetProcessesByName("nextcloud");

                if (processes.Length > 0) {
                    MessageBox.Show(string.Format("{0}が起動しています。\r\n{0}を終了した後に再度実行してください。", appName), "つなぐクラウド設定初期化ツール", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                if (Directory.Exists(localAppDataPath)) {
                    // The recursive flag removes all files and subfolders, not just an empty
                    // directory.
                    Directory.Delete(localAppDataPath, true);
                }
                if (Directory.Exists(appDataPath)) {
                    Directory.Delete(appDataPath, true);
                }
            }

            // This is also shown when neither folder existed and nothing was deleted.
            MessageBox.Show("初期化が完了しました。", "つなぐクラウド初期化ツール", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }
    }
}
