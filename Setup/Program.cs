/*
 * Starts the setup program. It reads /u, /Update and /UnInstall into flags and builds a list of
 * arguments to pass on, each at most once. Without administrator rights, it relaunches itself
 * elevated with those arguments and waits; after an update exits with code 0, this unelevated copy
 * starts the app. When elevated, an update installs with retries while the app is still running,
 * an uninstall removes the app, and any other run shows the interactive form. Update failures set
 * exit code 1, which the waiting unelevated parent checks.
 */
using System;
using System.Windows.Forms;
using System.Security.Principal;
using System.Diagnostics;
using System.Linq;

namespace Setup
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

			var args = Environment.GetCommandLineArgs();
			var UpdateParam = new System.Collections.Generic.List<string>();

			// パラメータ取得
			bool RestoreOption = false;
			bool UpdateOption = false;
			bool UnInstallOption = false;
			for (int i = 1; i < args.Length; i++)
			{
				// All spaces inside an argument are removed before matching. Matching is
				// case-sensitive, and unknown arguments are ignored.
				var param = args[i].Replace(" ", "");

				switch (param)
				{
				// /u sets the restore flag as well as the update flag, but only "/Update" is
				// passed on. The elevated child therefore never sees the restore flag, and the
				// parent starts the app at the InstallAppExec call below instead.
				case "/u":
					RestoreOption = true;
					UpdateOption = true;
					// The Contains check keeps each forwarded flag to one copy; for example, "/u
					// /Update" forwards just "/Update".
					if (!UpdateParam.Contains("/Update"))
					{
						UpdateParam.Add("/Update");
					}
					break;
				case "/Update":
					UpdateOption = true;
					if (!UpdateParam.Contains("/Update"))
					{
						UpdateParam.Add("/Update");
					}
					break;
				case "/UnInstall":
					UnInstallOption = true;
					if (!UpdateParam.Contains("/UnInstall"))
					{
						UpdateParam.Add("/UnInstall");
					}
					break;
				}
			}

			// インストール情報取得
			var InstallInfo = new Installer();

			// 管理者権限で実行されていない場合
			if (!IsRunAsAdministrator())
			{
				Console.WriteLine("管理者権限で再起動します...");

				// プロセス開始用の情報
				var psi = new ProcessStartInfo(Process.GetCurrentProcess().MainModule.FileName)
				{
					Arguments = string.Join(" ", UpdateParam),  // 引数を渡さない場合は省略
					UseShellExecute = true,                    // シェルで実行
					Verb = "runas"                             // 管理者権限で実行
				};

				// Any failure to start the elevated process, or a non-zero exit code from it, ends
				// this instance without starting the app.
				try
				{
					// プロセスを開始（管理者権限で）
					using (var process = Process.Start(psi))
					{
						// 終了を待つ
						process.WaitForExit();

						// 管理者権限での処理に失敗した場合
						if (process.ExitCode != 0)
						{
							return;
						}
					}
				}
				catch (Exception ex)
				{
					// ユーザーが「いいえ」を選択した場合（ERROR_CANCELLED = 1223）
					return;
				}

				// 元のインスタンスを終了
				if (UpdateOption)
				{
					// Reached for both /u and /Update once the elevated child has exited with code
					// 0.
					InstallInfo.InstallAppExec();
					MessageBox.Show("更新が完了しました。", Const.APP_DISP_NAME + "セットアップ", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
				}
				return;
			}

			// インストール中フォーム作成
			var main = new Main();
			if (UpdateOption)
			{
				// Counts retries after ProcessException: up to 10 waits of 500 ms, which gives 11
				// attempts over about 5 seconds before the warning.
				int cnt = 0;
				while (true)
				{
					try
					{
						// The finally block closes the form on every pass, including when continue
						// retries. A form shown with Show is disposed when it closes, so a retry
						// needs a new one.
						if (main.IsDisposed)
						{
							main = new Main();
						}
						main.Show();

						// インストール実行
						InstallInfo.Install();

						// インストール中フォーム非表示
						main.Visible = false;

						// True here only when /u was given to a process already running as
						// administrator, since a relaunch passes only /Update.
						if (RestoreOption)
						{
							InstallInfo.InstallAppExec();
							MessageBox.Show("更新が完了しました。", Const.APP_DISP_NAME + "セットアップ", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
						}

						break;
					}
					catch (VersionException versionEx)
					{
						MessageBox.Show("既に新しいバージョンがインストールされています。", Const.APP_DISP_NAME + "セットアップ", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
						// Exit code 1 makes the waiting unelevated parent return without starting
						// the app.
						Environment.ExitCode = 1;
						break;
					}
					catch (ProcessException processEx)
					{
						//アプリケーション停止待ち
						if (cnt < 10)
						{
							cnt++;
							System.Threading.Thread.Sleep(500);
							continue;
						}
						MessageBox.Show("アプリケーションが起動しています。\r\nアプリケーションを閉じた後に再度処理を実行してください。", Const.APP_DISP_NAME + "セットアップ", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
						Environment.ExitCode = 1;
						break;
					}
					catch (InstallException installEx)
					{
						MessageBox.Show("インストールに失敗しました。\r\n【ファイルエラー】", Const.APP_DISP_NAME + "セットアップ", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
						Environment.ExitCode = 1;
						break;
					}
					catch (ServiceException serviceEx)
					{
						MessageBox.Show("インストールに失敗しました。\r\n【サービスエラー】", Const.APP_DISP_NAME + "セットアップ", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
						Environment.ExitCode = 1;
						break;
					}
					catch (Exception ex)
					{
						MessageBox.Show("予期せぬエラーが発生しました。\r\n" + ex.ToString(), Const.APP_DISP_NAME + "セットアップ", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
						Environment.ExitCode = 1;
						break;
					}
					finally
					{
						// インストール中フォーム閉じる
						main.Close();

					}
				}
			}
			else if (UnInstallOption)
			{
				// Uninstall errors are only shown as messages; the exit code stays unchanged.
				try
				{
					main.Show();

					// アンインストール処理
					InstallInfo.UnInstall();
					MessageBox.Show("アンインストールが完了しました。", Const.APP_DISP_NAME + "セットアップ", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
				}
				catch (ProcessException processEx)
				{
					MessageBox.Show("アプリケーションが起動しています。\r\nアプリケーションを閉じた後に再度処理を実行してください。", Const.APP_DISP_NAME + "セットアップ", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
				}
				catch (InstallException installEx)
				{
					MessageBox.Show("アンインストールに失敗しました。\r\n【ファイル削除エラー】", Const.APP_DISP_NAME + "セットアップ", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
				}
				catch (ServiceException serviceEx)
				{
					MessageBox.Show("アンインストールに失敗しました。\r\n【サービス削除エラー】", Const.APP_DISP_NAME + "セットアップ", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
				}
				catch (Exception ex)
				{
					MessageBox.Show("予期せぬエラーが発生しました。\r\n" + ex.ToString(), Const.APP_DISP_NAME + "セットアップ", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
				}
				finally
				{
					// インストール中フォーム閉じる
					main.Close();
				}
			}
			else
			{
				// インストール情報設定
				Application.Run(new Main(InstallInfo));

			}

			// Only the uninstall and interactive paths wait 3000 ms and then call WinRefresh.
			if (!UpdateOption)
			{
				System.Threading.Thread.Sleep(3000);
				InstallInfo.WinRefresh();
			}
			// Exits with whatever the update path set, 0 by default.
			Environment.Exit(Environment.ExitCode);
		}

		/// <summary>
		/// With UAC, an unelevated token reports false here even for an administrator account, and
		/// that triggers the relaunch.
		/// </summary>
		static bool IsRunAsAdministrator()
		{
			using (var identity = WindowsIdentity.GetCurrent())
			{
				var principal = new WindowsPrincipal(identity);
				return principal.IsInRole(WindowsBuiltInRole.Administrator);
			}
		}
	}
}
