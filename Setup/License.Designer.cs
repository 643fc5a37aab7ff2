namespace Setup
{
	internal partial class License
	{
		/// <summary>
		/// 必要なデザイナー変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows フォーム デザイナーで生成されたコード

		private void InitializeComponent()
		{
			this.labelMessage = new System.Windows.Forms.Label();
			this.textLicense = new Setup.ScrollDetectTextBox();
			this.buttonAgree = new System.Windows.Forms.Button();
			this.buttonDisagree = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelMessage
			// 
			this.labelMessage.AutoSize = true;
			this.labelMessage.Location = new System.Drawing.Point(12, 12);
			this.labelMessage.Name = "labelMessage";
			this.labelMessage.Size = new System.Drawing.Size(380, 12);
			this.labelMessage.TabIndex = 0;
			this.labelMessage.Text = "使用許諾契約書を最後までお読みいただき、同意される場合は「同意する」をクリックしてください。";
			// 
			// textLicense
			// 
			this.textLicense.Location = new System.Drawing.Point(12, 36);
			this.textLicense.Multiline = true;
			this.textLicense.Name = "textLicense";
			this.textLicense.ReadOnly = true;
			this.textLicense.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textLicense.Size = new System.Drawing.Size(536, 220);
			this.textLicense.TabIndex = 1;
			this.textLicense.Text = "つなぐクラウド 使用許諾契約書\r\n\r\n" +
				"つなぐおもい株式会社（以下「当社」）は、本契約に同意されたお客様に、" +
				"つなぐクラウド（以下「本ソフトウェア」）を使用する権利を許諾します。\r\n\r\n" +
				"第1条（使用許諾）\r\n" +
				"お客様は、本ソフトウェアを当社のサービスを利用する目的でのみ、コンピューターにインストールして使用することができます。\r\n\r\n" +
				"第2条（禁止事項）\r\n" +
				"お客様は、本ソフトウェアの全部または一部を複製、改変、逆コンパイル、逆アセンブル、" +
				"リバースエンジニアリングし、または第三者に譲渡、貸与、再配布してはなりません。\r\n\r\n" +
				"第3条（著作権）\r\n" +
				"本ソフトウェアの著作権その他の権利は、当社または正当な権利者に帰属します。" +
				"本ソフトウェアには Nextcloud デスクトップクライアント（GNU GPL v2 以降）が含まれ、" +
				"その部分には同ライセンスが適用されます。\r\n\r\n" +
				"第4条（免責）\r\n" +
				"当社は、本ソフトウェアの使用または使用できないことによってお客様に生じた損害について、" +
				"当社の故意または重過失による場合を除き、一切の責任を負いません。\r\n\r\n" +
				"第5条（更新）\r\n" +
				"本ソフトウェアは、更新の有無を確認し、更新プログラムをダウンロードして適用することがあります。\r\n\r\n" +
				"第6条（契約の終了）\r\n" +
				"お客様が本契約に違反した場合、当社は本契約を終了することができます。" +
				"その場合、お客様は本ソフトウェアをアンインストールしなければなりません。\r\n\r\n" +
				"第7条（準拠法）\r\n" +
				"本契約は日本法に準拠します。\r\n";
			this.textLicense.ScrollDetected += new System.EventHandler(this.textLicense_ScrollDetected);
			// 
			// buttonAgree
			// 
			this.buttonAgree.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonAgree.Enabled = false;
			this.buttonAgree.Location = new System.Drawing.Point(332, 268);
			this.buttonAgree.Name = "buttonAgree";
			this.buttonAgree.Size = new System.Drawing.Size(104, 28);
			this.buttonAgree.TabIndex = 2;
			this.buttonAgree.Text = "同意する";
			this.buttonAgree.UseVisualStyleBackColor = true;
			// 
			// buttonDisagree
			// 
			this.buttonDisagree.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonDisagree.Location = new System.Drawing.Point(444, 268);
			this.buttonDisagree.Name = "buttonDisagree";
			this.buttonDisagree.Size = new System.Drawing.Size(104, 28);
			this.buttonDisagree.TabIndex = 3;
			this.buttonDisagree.Text = "同意しない";
			this.buttonDisagree.UseVisualStyleBackColor = true;
			// 
			// License
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonDisagree;
			this.ClientSize = new System.Drawing.Size(560, 308);
			this.Controls.Add(this.labelMessage);
			this.Controls.Add(this.textLicense);
			this.Controls.Add(this.buttonAgree);
			this.Controls.Add(this.buttonDisagree);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "License";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "つなぐクラウド 使用許諾契約";
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Label labelMessage;
		private Setup.ScrollDetectTextBox textLicense;
		private System.Windows.Forms.Button buttonAgree;
		private System.Windows.Forms.Button buttonDisagree;
	}
}
