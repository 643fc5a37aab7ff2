/*
 * Registers and removes a file-extension association under HKEY_CLASSES_ROOT. RegApp points the
 * extension key at a ProgID named AppName plus ".0", then gives that ProgID a description, an open
 * command and an icon. UnRegApp deletes both key trees by the same naming rule, so the same
 * AppName must be passed to both. Each method ends by asking the shell to refresh its association
 * data.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace Setup
{
    public class AppConnection
    {
        [DllImport("shell32.dll", SetLastError = true)]
        public static extern void SHChangeNotify(int wEventId, UInt32 uFlags, IntPtr dwItem1, IntPtr dwItem2);
        // SHChangeNotify dwItem1 (NULL ... entire change (dwItem2 must be NULL))
        private const int SHCNE_ASSOCCHANGED = 0x08000000;
        private const uint SHCNF_IDLIST = 0;

        public void RegApp(
            string Extension,
            string AppName,
            string Description,
            string ExecutablePath
            )
        {
            string keyNameSoft = Extension;
            // The executable and the "%1" placeholder are each quoted so paths with spaces
            // survive; for C:\A B\x.exe the value is "C:\A B\x.exe" "%1".
            string cmd = "\"" + ExecutablePath + "\" \"%1\"";
            string keyNameAll = AppName + ".0";	// Keyは少し細工する
            string valueDescription = Description;
            string shellOpen = "open";
            string valueDefaultIcon = ExecutablePath;
            // Written to DefaultIcon as path plus ",1", which selects icon index 1 inside the
            // executable.
            int valueDefaultIconIndex = 1;

            using (RegistryKey localKey = Registry.ClassesRoot)
            {
                //拡張子を登録
                RegistryKey regkeySoft = localKey.CreateSubKey(keyNameSoft);
                // The extension key's default value names the ProgID; the shell follows it to find
                // the command and icon keys created below.
                regkeySoft.SetValue("", keyNameAll);
                regkeySoft.Close();

                RegistryKey regkeyAll = localKey.CreateSubKey(keyNameAll);
                regkeyAll.SetValue("", valueDescription);
                regkeyAll.Close();

                RegistryKey regkeyCmd = localKey.CreateSubKey(keyNameAll + "\\shell\\" + shellOpen + "\\command");
                regkeyCmd.SetValue("", cmd);
                regkeyCmd.Close();

                RegistryKey regkeyIconPath = localKey.CreateSubKey(keyNameAll + "\\DefaultIcon");
                regkeyIconPath.SetValue("", valueDefaultIcon + "," + valueDefaultIconIndex.ToString());
                regkeyIconPath.Close();
            }
            // 関連付けの変更を通知
            SHChangeNotify(SHCNE_ASSOCCHANGED, SHCNF_IDLIST, IntPtr.Zero, IntPtr.Zero);
        }

        public void UnRegApp(string Extension, string ProductName)
        {
            string keyNameSoft = Extension;
            string keyNameAll = ProductName + ".0";

            // DeleteSubKeyTree throws when the key does not exist, so removing an extension that
            // was never registered raises an exception before the notification is sent.
            Registry.ClassesRoot.DeleteSubKeyTree(keyNameSoft);
            Registry.ClassesRoot.DeleteSubKeyTree(keyNameAll);

            SHChangeNotify(SHCNE_ASSOCCHANGED, SHCNF_IDLIST, IntPtr.Zero, IntPtr.Zero);
        }
    }
}
