/*
 * Creates a desktop shortcut to the folder given as the only command-line argument, using a COM
 * object created late-bound from a fixed CLSID. Main checks the argument and turns forward slashes
 * into backslashes, then CreateShortcut builds, configures and saves the link.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Shortcut
{
    static class Program
    {
        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        static void Main()
        {
            var args = Environment.GetCommandLineArgs();
            // Index 0 of GetCommandLineArgs is the executable path, so a length of 2 means exactly
            // one user argument; a missing folder makes the program exit without output.
            if (args.Length != 2 || !Directory.Exists(args[1])) return;

            CreateShortcut(args[1].Replace("/", @"\"));
        }

        private static void CreateShortcut(string TargetFolderPath)
        {
            try
            {
                // Appends a backslash if there is none, so C:/Data becomes C:\Data\ as the
                // shortcut target.
                if (!TargetFolderPath.EndsWith(@"\"))
                    TargetFolderPath += @"\";

                var Desktop = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                Desktop = Path.Combine(Desktop, "つなぐクラウド.lnk");

                #region 参照を追加したくないので動的に
                dynamic IWshShell = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8")));
                dynamic Shortcut = IWshShell.CreateShortcut(Desktop);
                #endregion

                Shortcut.TargetPath = TargetFolderPath;//ショートカット先をフォルダパスに
                // The ",0" suffix selects the first icon resource in this executable.
                Shortcut.IconLocation = Assembly.GetExecutingAssembly().Location + ",0";//アイコン
                Shortcut.Save();

                #region 参照を追加したくないので動的に
                // Releases the shortcut first, then the shell object that created it.
                Marshal.FinalReleaseComObject(Shortcut);
                Marshal.FinalReleaseComObject(IWshShell);
                #endregion
            }
            catch { }
        }
    }
}
