/*
 * A borderless setup window with two roles. Built without an installer, it hides its buttons and
 * only shows while work runs elsewhere. Built with an installer, it offers an install button and a
 * cancel link. Pressing and dragging with the left button moves the window: MouseDown stores the
 * pointer offset, and MouseMove shifts the window by the change from it. Installing needs the
 * license dialog to return OK first; then the installer runs, and each known exception type gets
 * its own warning.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


namespace Setup
{
	/// <summary>
	/// インストール メインフォーム
	/// </summary>
	internal partial class Main : Form
	{
		#region 変数

		/// <summary>
		/// マウスポインタの開始ポイント
		/// </summary>
		private Point mousePoint;

		/// <summary>
		/// デフォルトコンストラクタ
		/// </summary>
		public Main() 
		{
			// コンポーネント初期化
			this.InitializeComponent();

			// サイズ変更
			this.Size = new System.Drawing.Size(450, 240);
		}

		/// <summary>
		/// インストール状態のコンストラクタ
		/// </summary>
		public Main(Installer InstallInfo)
		{
			// コンポーネント初期化
			this.InitializeComponent();

			// Main_Load keeps the buttons visible only when this is non-null, and
			// buttonInstall_Click calls Install on it.
			this.InstallInfo = InstallInfo;
		}

		/// <summary>
		/// インストール情報
		/// </summary>
		private Installer InstallInfo;

		#endregion


		#region イベント処理

		/// <summary>
		/// フォームロード イベント処理
		/// </summary>
		private void Main_Load(object sender, EventArgs e)
		{
			// インストール状態の場合
			if (this.InstallInfo == null)
			{
				// With no installer, nothing can be started from this form, so both controls are
				// hidden and it serves only as a status window.
				this.buttonInstall.Visible = false;
				this.buttonClose.Visible = false;
			}
		}

		/// <summary>
		/// フォーム クリック イベント処理
		/// </summary>
		private void Main_MouseDown(object sender, MouseEventArgs e)
		{
			// 左クリックの場合
			if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
			{
				// マウスポインタ位置を設定
				this.mousePoint = new Point(e.X, e.Y);
			}
		}

		/// <summary>
		/// フォーム マウスムーブ イベント処理
		/// </summary>
		private void Main_MouseMove(object sender, MouseEventArgs e)
		{
			// 左クリックの場合
			if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
			{
				// ウィンドウ位置変更
				this.Left += (e.X - this.mousePoint.X);
				// Example: pressed at client (100, 50) and moved to (110, 45), the window shifts
				// 10 right and 5 up. Because the window follows the pointer, the pointer's client
				// position returns to mousePoint, so the grab offset stays fixed.
				this.Top += (e.Y - this.mousePoint.Y);
			}
		}

		/// <summary>
		/// インストールボタン クリック イベント処理
		/// </summary>
		private void buttonInstall_Click(object sender, EventArgs e)
		{
			License license = new License();
			DialogResult ret;

			// Any result other than OK, including closing the license dialog, leaves before
			// anything is installed.
			ret = license.ShowDialog();
			if (ret != System.Windows.Forms.DialogResult.OK)
			{
				return;
			}

			// Specific exception types are caught before the general one. After any failure the
			// form stays open, so the button can be pressed again.
			try
			{
				this.InstallInfo.Install();

				MessageBox.Show(Const.APP_DISP_NAME + "のインストールが完了しました。", Const.APP_DISP_NAME + "セットアップ", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);

				// The form is closed only after a successful install and its message.
				this.Close();
			}
			catch (VersionException versionEx)
			{
				MessageBox.Show("既に新しいバージョンがインストールされています。", Const.APP_DISP_NAME + "セットアップ", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
			}
			catch (ProcessException processEx)
			{
				MessageBox.Show("アプリケーションが起動しています。\r\nアプリケーションを閉じた後に再度処理を実行してください。", Const.APP_DISP_NAME + "セットアップ", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
			}
			catch (InstallException installEx)
			{
				MessageBox.Show("インストールに失敗しました。\r\n【ファイルエラー】", Const.APP_DISP_NAME + "セットアップ", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
			}
			catch (ServiceException serviceEx)
			{
				MessageBox.Show("インストールに失敗しました。\r\n【サービスエラー】", Const.APP_DISP_NAME + "セットアップ", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
			}
			catch (Exception ex)
			{
				MessageBox.Show("予期せぬエラーが発生しました。\r\n" + ex.ToString(), Const.APP_DISP_NAME + "セットアップ", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// キャンセルボタン クリック イベント処理
		/// </summary>
		private void buttonClose_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// Closing this form ends the message loop that Program started with Application.Run,
			// so cancelling ends the interactive path.
			this.DialogResult = System.Windows.Forms.DialogResult.Cancel;

			this.Close();
		}

		#endregion
	}
}
