using System;
using System.Windows.Forms;


namespace Setup
{
	/// <summary>
	/// 使用許諾契約 フォーム
	/// </summary>
	internal partial class License : Form
	{
		/// <summary>
		/// デフォルトコンストラクタ
		/// </summary>
		public License()
		{
			// コンポーネント初期化
			this.InitializeComponent();
		}

		#region イベント処理

		/// <summary>
		/// 契約書 スクロール検出 イベント処理
		/// </summary>
		private void textLicense_ScrollDetected(object sender, EventArgs e)
		{
			// 最後まで読んだ場合のみ同意可能
			if (this.textLicense.IsScrolledToBottom())
			{
				// Never disabled again, so scrolling back up keeps agreement possible.
				this.buttonAgree.Enabled = true;
			}
		}

		#endregion
	}
}
