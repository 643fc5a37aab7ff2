/*
 * Runs one update pass: it clears the download folder left in the temp directory, checks the
 * server for a newer version while a progress form is shown, then asks the user to confirm and
 * starts the downloaded installer. One UpdateController serves all steps because UpdateExec checks
 * the file against the hash that UpdateCheck stored.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Security.Cryptography;

namespace Updater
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

            UpdateController controller = new UpdateController();

            //0.しばらくお待ちください
            try
            {
                //ディレクトリ残っていたら削除する
                string savePath = Path.Combine(Path.GetTempPath(), "britevan", "279Cloud");
                // A leftover folder is removed first; if it cannot be deleted, for instance
                // because a file inside is still in use, the catch warns and exits before any
                // check.
                if (Directory.Exists(savePath))
                {
                    Directory.Delete(savePath, true);
                }
            }
            catch
            {
                MessageBox.Show("更新に失敗しました。\r\nアップデート処理が実行されている可能性があります。", Const.APP_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                //終了する
                return;
            }

            Progress frm = new Progress();
            frm.Show();
            //アップデートのチェック
            bool updateFlag = controller.UpdateCheck();
            // UpdateCheck runs synchronously, so the form stays up for the whole check and
            // download.
            frm.Close();

            //アップデートがある
            if (updateFlag)
            {
                //1.アップデート確認
                if (MessageBox.Show(string.Format("{0}を更新します。よろしいですか？\r\n※更新する場合は、{0}を終了させた後に、OKボタンをクリックしてください。",
                                                    Const.APP_TITLE),
                                        Const.APP_TITLE,
                                        MessageBoxButtons.OKCancel,
                                        MessageBoxIcon.Information) == DialogResult.OK)
                {

                    //2.インストール実行
                    if (!controller.UpdateExec())
                    {
                        // Reached when the installer's hash differs from the server's value or
                        // when hashing or launching throws.
                        MessageBox.Show("更新に失敗しました。\r\n更新ファイルが破損している可能性があります。\r\nアプリケーションを再起動後に、再度実施してください。", Const.APP_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                    }

                }

            }
            else
            {
                //更新は無かった
                MessageBox.Show(string.Format("{0}は、最新の状態になっています。", Const.APP_TITLE), Const.APP_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            
        }
    }
}
