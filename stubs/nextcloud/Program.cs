// 代役: つなぐクラウド本体（ブランド版 Nextcloud デスクトップクライアント nextcloud.exe）。
// 本体はこのソースに含まれないため、インストール・起動・起動中チェックの対象として
// 「つなぐクラウド」という題のウィンドウを閉じるまで出すだけのもの。
using System;
using System.Windows.Forms;

namespace nextcloud
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new Form { Text = "つなぐクラウド" });
        }
    }
}
