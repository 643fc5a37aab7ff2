/*
 * A TextBox that raises ScrollDetected after its default handling of vertical-scroll, mouse-wheel
 * and key-down messages. Because the base handling runs first, a handler can call
 * IsScrolledToBottom and read the updated vertical scrollbar position through GetScrollInfo.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;


namespace Setup
{
    /// <summary>
    /// TextBoxを継承したスクロールイベントチェック対応の独自コントロール
    /// </summary>
    public class ScrollDetectTextBox : TextBox
    {
        // Win32 API
        [DllImport("user32.dll")]
        private static extern bool GetScrollInfo(IntPtr hwnd, int nBar, ref SCROLLINFO lpsi);

        // Windows メッセージ定数
        private const int WM_VSCROLL = 0x115; // スクロールバー
        private const int WM_MOUSEWHEEL = 0x20A; // マウスホイール
        private const int WM_KEYDOWN = 0x100; // キーボード入力
        private const int SB_VERT = 1; // 垂直スクロールバー
        private const int SIF_ALL = 0x17;  // すべての情報を取得

        // スクロール情報を格納する構造体
        [StructLayout(LayoutKind.Sequential)]
        private struct SCROLLINFO
        {
            /// <summary>
            /// The fields are marshalled by position, so their order must match the native
            /// SCROLLINFO layout.
            /// </summary>
            public int cbSize;
            public int fMask;
            public int nMin;
            public int nMax;
            public int nPage;
            public int nPos;
            public int nTrackPos;
        }

        // スクロールを検出したときに発生するイベント
        public event EventHandler ScrollDetected;


        protected override void WndProc(ref Message m)
        {
            // デフォルトの処理を実行
            base.WndProc(ref m);

            // スクロールやキー入力を検出したら通知
            if (m.Msg == WM_VSCROLL || m.Msg == WM_MOUSEWHEEL || m.Msg == WM_KEYDOWN)
            {
                // Every key press raises this, not only navigation keys.
                ScrollDetected?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// スクロール位置をチェックするメソッド
        /// </summary>
        public bool IsScrolledToBottom()
        {
            // The position counts as the bottom when nPos + nPage reaches nMax. Example: nMax 99
            // and nPage 20 give true from nPos 79 on. If the call fills nothing, all fields stay
            // zero and the result is true.
            SCROLLINFO scrollInfo = new SCROLLINFO();
            // The native call reads cbSize to check the structure, here seven ints, 28 bytes.
            // SIF_ALL requests the range, page size and positions.
            scrollInfo.cbSize = Marshal.SizeOf(scrollInfo);
            scrollInfo.fMask = SIF_ALL;

            // 垂直スクロールバーの情報を取得
            GetScrollInfo(this.Handle, SB_VERT, ref scrollInfo);

            // スクロール位置が最大に達しているかを判定
            return (scrollInfo.nPos + scrollInfo.nPage) >= scrollInfo.nMax;
        }
    }
}
