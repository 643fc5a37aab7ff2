namespace Setup
{
	/// <summary>
	/// 定数クラス
	/// </summary>
	internal static class Const
	{
		/// <summary>
		/// AppGUID
		/// </summary>
		public const string APP_GUID = "{C344130D-7FF1-440F-BDA7-0269B428A75F}";

		/// <summary>
		/// 会社表示名
		/// </summary>
		public const string COMPANY_DISP_NAME = "つなぐおもい株式会社";

		/// <summary>
		/// 会社名
		/// </summary>
		public const string COMPANY_NAME = "britevan";


		/// <summary>
		/// 会社URL
		/// </summary>
		public const string COMPANY_URL = "https://www.britevan.com/";


		/// <summary>
		/// アプリ製品表示名
		/// </summary>
		public const string APP_DISP_NAME = "つなぐクラウド";

		/// <summary>
		/// アプリ製品名
		/// </summary>
		public const string APP_NAME = "279Cloud";

		/// <summary>
		/// アプリケーションExe名
		/// </summary>
		public const string APP_EXE_NAME = "nextcloud.exe";

		/// <summary>
		/// サービス名
		/// </summary>
		public const string SERVICE_NAME = "";

		/// <summary>
		/// サービスExe名
		/// </summary>
		public const string SERVICE_EXE_NAME = "";

	}
}
