/*
 * Wait dialog that pumps pending window messages once when it becomes visible, so its label paints
 * even while the caller keeps the UI thread busy.
 */
using System.Windows.Forms;

namespace Updater
{
    /// <summary>
    /// 更新確認中（しばらくお待ちください）フォーム
    /// </summary>
    public partial class Progress : Form
    {
        public Progress()
        {
            InitializeComponent();
        }

        protected override void SetVisibleCore(bool value)
        {
            base.SetVisibleCore(value);

            // 更新確認中はメッセージループが回らないため、表示したときにここで描画する
            if (value)
            {
                Application.DoEvents();
            }
        }
    }
}
