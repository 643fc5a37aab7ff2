namespace Setup
{
	internal partial class Main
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Main));
			this.buttonClose = new System.Windows.Forms.LinkLabel();
			this.buttonInstall = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// buttonClose
			// 
			this.buttonClose.ActiveLinkColor = System.Drawing.Color.White;
			this.buttonClose.AutoSize = true;
			this.buttonClose.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(135)))), ((int)(((byte)(114)))));
			this.buttonClose.Font = new System.Drawing.Font("メイリオ", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.buttonClose.LinkColor = System.Drawing.Color.White;
			this.buttonClose.Location = new System.Drawing.Point(445, 290);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Size = new System.Drawing.Size(140, 18);
			this.buttonClose.TabIndex = 3;
			this.buttonClose.TabStop = true;
			this.buttonClose.Text = "インストールを中止する";
			this.buttonClose.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.buttonClose_LinkClicked);
			// 
			// buttonInstall
			// 
			this.buttonInstall.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(135)))), ((int)(((byte)(114)))));
			this.buttonInstall.Cursor = System.Windows.Forms.Cursors.Hand;
			this.buttonInstall.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonInstall.Font = new System.Drawing.Font("メイリオ", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.buttonInstall.ForeColor = System.Drawing.Color.White;
			this.buttonInstall.Location = new System.Drawing.Point(368, 230);
			this.buttonInstall.Name = "buttonInstall";
			this.buttonInstall.Size = new System.Drawing.Size(220, 48);
			this.buttonInstall.TabIndex = 2;
			this.buttonInstall.Text = "インストール";
			this.buttonInstall.UseVisualStyleBackColor = false;
			this.buttonInstall.Click += new System.EventHandler(this.buttonInstall_Click);
			// 
			// Main
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackgroundImage = global::Setup.Properties.Resources.BG;
			this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.ClientSize = new System.Drawing.Size(600, 320);
			this.Controls.Add(this.buttonClose);
			this.Controls.Add(this.buttonInstall);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "Main";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "つなぐクラウドセットアップ";
			this.Load += new System.EventHandler(this.Main_Load);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Main_MouseDown);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Main_MouseMove);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.LinkLabel buttonClose;
		private System.Windows.Forms.Button buttonInstall;
	}
}
