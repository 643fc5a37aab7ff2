/*
 * Drives the real executables on an X display: tests get fresh folders under a per-process temp
 * root, start exes there with extra environment variables, wait for windows by exact title through
 * xdotool and send them keys, and find processes by their /proc command lines. Each wait polls
 * every 200 ms and gives up after 30 seconds.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;

// 画面・レジストリ・作業フォルダを共有するため、テストは順に走らせる
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Xvfb 上で本物の exe を起動し、xdotool でウィンドウを探してキーで答える
    /// </summary>
    static class Desktop
    {
        public static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// Including the test process id keeps the folders and registry of concurrent test runs
        /// apart.
        /// </summary>
        static readonly string Root = Path.Combine(Path.GetTempPath(), "279cloud-tests-" + Process.GetCurrentProcess().Id);

        /// <summary>
        /// Runs before any member is used, so every process started later through Start copies this
        /// variable from the current environment.
        /// </summary>
        static Desktop()
        {
            // Mono のレジストリ（LocalMachine）はテスト用の一時フォルダに置く（子プロセスにも引き継ぐ）
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Root, "registry"));
        }

        public static string NewFolder()
        {
            string folder = Path.Combine(Root, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>exe を作業フォルダで起動する（env は 名前, 値, ... の順）</summary>
        public static Process Start(string exe, string args, string workDir, params string[] env)
        {
            var psi = new ProcessStartInfo(Path.Combine(Bin, exe), args) { UseShellExecute = false, WorkingDirectory = workDir };
            // Reads env as name/value pairs; an odd count throws IndexOutOfRangeException on the
            // last name.
            for (int i = 0; i < env.Length; i += 2)
                psi.EnvironmentVariables[env[i]] = env[i + 1];
            return Process.Start(psi);
        }

        /// <summary>題名のウィンドウ（except 以外で一番新しいもの）が出るまで待つ</summary>
        public static string WaitWindow(string title, string except = null)
        {
            // Mono は題名の UTF-8 をそのまま WM_NAME に書くため、xdotool は Latin-1 として読む
            string name = Encoding.GetEncoding("iso-8859-1").GetString(Encoding.UTF8.GetBytes(title));
            for (var end = DateTime.Now.AddSeconds(30); DateTime.Now < end; Thread.Sleep(200))
            {
                // The output has one id per line. The trailing newline yields an empty entry,
                // which is dropped along with except, so a second window with the same title can
                // be awaited.
                var ids = Xdotool("search", "--onlyvisible", "--name", "^" + name + "$").Split('\n').Where(id => id != "" && id != except);
                if (ids.Any())
                    return ids.OrderBy(long.Parse).Last();
            }
            throw new TimeoutException(title);
        }

        public static void Press(string window, params string[] keys)
        {
            Xdotool(new[] { "key", "--window", window, "--delay", "200" }.Concat(keys).ToArray());
        }

        /// <summary>コマンドラインにその文字列を含むプロセスが現れるまで待つ</summary>
        public static Process WaitProcess(string commandLine)
        {
            for (var end = DateTime.Now.AddSeconds(30); DateTime.Now < end; Thread.Sleep(200))
            {
                foreach (string dir in Directory.GetDirectories("/proc"))
                {
                    try
                    {
                        // cmdline separates arguments with NUL, so turning NULs into spaces lets a
                        // pattern such as "setup.exe /u" match across two arguments. Non-numeric
                        // /proc entries and processes that exit mid-read throw and are skipped.
                        if (File.ReadAllText(Path.Combine(dir, "cmdline")).Replace('\0', ' ').Contains(commandLine))
                            return Process.GetProcessById(int.Parse(Path.GetFileName(dir)));
                    }
                    catch { }
                }
            }
            throw new TimeoutException(commandLine);
        }

        public static void Kill(Process process)
        {
            if (!process.HasExited)
                process.Kill();
            process.WaitForExit();
        }

        static string Xdotool(params string[] args)
        {
            // Each argument is wrapped in double quotes so titles and key names with spaces stay
            // single arguments.
            var psi = new ProcessStartInfo("xdotool", string.Join(" ", args.Select(a => "\"" + a + "\""))) { UseShellExecute = false, RedirectStandardOutput = true };
            using (var xdotool = Process.Start(psi))
            {
                // Reading all output before waiting keeps a full pipe from blocking xdotool.
                string output = xdotool.StandardOutput.ReadToEnd();
                xdotool.WaitForExit();
                return output;
            }
        }
    }
}
