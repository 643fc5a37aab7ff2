/*
 * Finds and installs a newer build from a server whose base address comes from the update app
 * setting. UpdateCheck reads update.xml for a version and a SHA-1 hash, and when the version is
 * newer it downloads setup.exe into a temp folder. UpdateExec, called later on the same instance,
 * hashes that file against the stored value and only then starts it. Each step catches all
 * exceptions and returns false.
 */
using System;
using System.Configuration;
using System.Net;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Security.Cryptography;

namespace Updater
{
    public class UpdateController
    {
        #region 属性

        /// <summary>
        /// 更新の有無
        /// </summary>
        public bool IsUpdate = false;

        /// <summary>
        /// Expected lowercase hex SHA-1 of the installer, set by VersionCheck and read by
        /// UpdateExec.
        /// </summary>
        private string _FileHash = string.Empty;
        public string FileHash
        {
            get { return _FileHash; }
        }

        #endregion

        #region 公開メソッド

        /// <summary>
        /// アプリケーションのアバイランスの更新確認
        /// （更新時は、プログラムの再実行が必要）
        /// </summary>
        /// <returns>処理結果</returns>
        public bool UpdateCheck()
        {
            //2.更新チェック
            //更新あり（ダウンロードする）
            IsUpdate = false;
            // Resetting here means a failed check leaves no hash from an earlier call for
            // UpdateExec to match.
            _FileHash = string.Empty;

            if (!VersionCheck())
            {
                return false;
            }

            // A download failure also yields false, which Main treats the same as no newer
            // version.
            return IsUpdate = this.SetupDownload();
        }

        #endregion

        #region 非公開メソッド


        /// <summary>
        /// バージョン確認
        /// </summary>
        /// <returns>バージョンアップを行うかどうか</returns>
        private bool VersionCheck()
        {
            try
            {
                XmlDocument xmldoc = new XmlDocument();
                // A null resolver keeps the parser from fetching external DTDs or entities named
                // in the downloaded XML.
                xmldoc.XmlResolver = null;

                // The setting is used as a plain prefix, so it must end in a slash for update.xml
                // to land in the right place.
                using (StreamReader st = new StreamReader(WebRequest.Create(string.Format("{0}update.xml", ConfigurationManager.AppSettings["update"])).GetResponse().GetResponseStream()))
                {
                    xmldoc.LoadXml(st.ReadToEnd());
                }

                // The first version and file elements anywhere in the document are used; a missing
                // element or non-numeric version throws into the catch.
                int version = int.Parse(xmldoc.SelectSingleNode(@"//version").InnerText);
                _FileHash = xmldoc.SelectSingleNode(@"//file").InnerText;
                
                // Strictly greater: with local version 100, server version 101 updates and 100
                // does not; an empty hash also blocks the update.
                if (version > Const.VERSION && (!string.IsNullOrEmpty(_FileHash)))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }

        }


        /// <summary>
        /// ファイルのダウンロード（インストーラー）
        /// </summary>
        /// <returns>処理結果</returns>
        private bool SetupDownload()
        {
            try
            {
                //ダウンロードディレクトリ作成
                string savePath = Path.Combine(Path.GetTempPath(), @"britevan", @"279Cloud");

                //ディレクトリ残っていたら削除する
                if (Directory.Exists(savePath))
                {
                    Directory.Delete(savePath, true);
                }

                Directory.CreateDirectory(savePath);

                //インストーラのファイル拡張子
                const string FILE_EXT = ".exe";
                string url = string.Format("{0}setup{1}", ConfigurationManager.AppSettings["update"], FILE_EXT);

                //ダウンロードファイルのパス

                string fileName = Path.Combine(savePath, string.Format("setup{0}", FILE_EXT));


                //HTTP通信準備
                Stream st = WebRequest.Create(url).GetResponse().GetResponseStream();

                //ローカルファイルの作成
                FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write);

                //バッファサイズ
                const int BUFFER_SIZE = 1024;

                //バッファ作成
                byte[] buffer = new byte[BUFFER_SIZE];

                int size;

                // Copies the response in 1024-byte chunks until Read returns 0 at end of stream;
                // e.g. 2500 bytes may arrive as 1024, 1024 and 452.
                while (true)
                {
                    //HTTPからの読み込み
                    size = st.Read(buffer, 0, buffer.Length);

                    //全部読み込んだら抜ける
                    if (size == 0) { break; }

                    //ファイルの書き出し
                    fs.Write(buffer, 0, size);

                }

                // Closing flushes buffered bytes so the file is complete before UpdateExec hashes
                // it.
                fs.Close();
                st.Close();

                return true;
            }
            catch
            {
                return false;
            }

        }


        /// <summary>
        /// 更新実行
        /// </summary>
        /// <returns>処理結果</returns>
        public bool UpdateExec()
        {
            try
            {
                //ダウンロードディレクトリ
                string savePath = Path.Combine(Path.GetTempPath(), @"britevan", @"279Cloud");
                
                //ダウンロードファイルのパス
                string fileName = Path.Combine(savePath, "setup.exe");

                //ハッシュ値探索（SHA1）
                using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    // The hash becomes lowercase hex without dashes, e.g. bytes AB 01 give "AB-01"
                    // then "ab01", so the XML value must use exactly that form.
                    SHA1 sha = SHA1.Create();
                    byte[] hash = sha.ComputeHash(fs);

                    //XMLのハッシュ値と一致しなければ、ファイルは改ざんされている
                    if (BitConverter.ToString(hash).Replace("-", "").ToLower() != _FileHash)
                    {
                        return false;
                    }

                }
                
                // Process.Start returns once the installer is launched, so true means it started,
                // not that it finished.
                System.Diagnostics.Process.Start(fileName, "/u");

                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion

    }
}
