/*
 * Forcibly terminates every running StartMenuExperienceHost process so the Start menu reloads its
 * shortcut data.
 */
using System.Diagnostics;

namespace Setup
{
    public class StartMenuRefresh
    {
        public static void Refresh()
        {
            // StartMenuExperienceHost.exeのプロセスを取得
            var processes = Process.GetProcessesByName("StartMenuExperienceHost");

            foreach (var process in processes)
            {
                process.Kill(); // プロセスを強制終了
            }
        }

    }
}
