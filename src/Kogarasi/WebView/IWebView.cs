namespace Kogarasi.WebView
{
	/// <summary>
	/// WebViewインターフェース.
	/// </summary>
	public interface IWebView
	{
		/// <summary>
		/// 初期化.
		/// </summary>
		/// <param name="name">WebView名称.</param>
		void Init(string name, string closeBtnTag);

		/// <summary>
		/// 終了.
		/// </summary>
		void Term();

		/// <summary>
		/// マージンの設定
		/// </summary>
		/// <param name="left">左の間隔（ピクセル）.</param>
		/// <param name="top">上の間隔（ピクセル）.</param>
		/// <param name="right">右の間隔（ピクセル）.</param>
		/// <param name="bottom">下の間隔（ピクセル）.</param>
		void SetMargins(int left, int top, int right, int bottom);

		/// <summary>
		/// 表示状態設定.
		/// </summary>
		/// <param name="state"> 表示するかどうか.</param>
		void SetVisibility(bool state);

		/// <summary>
		/// URLから表示する.
		/// </summary>
		/// <param name="url">URL.</param>
		/// <param name="onClosePressedUrl">閉じるボタンが押された場合のジャンプ先</param>
		void LoadURL(string url, string onClosePressedUrl = "ark://");

		/// <summary>
		/// HTML直下から表示する.
		/// </summary>
		/// <param name="data">HTML.</param>
		void LoadData(string data);

		/// <summary>
		/// JSの実行.
		/// </summary>
		/// <param name="js"> 実行するJavaScript.</param>
		void EvaluateJS(string js);

		/// <summary>
		/// 背景色の設定.
		/// </summary>
		/// <param name="color"> 背景色.</param>
		void SetBackgroundColor(string color);

		/// <summary>
		/// 背景画像の設定.
		/// </summary>
		void SetBackgroundImage();
	}

	/// <summary>
	/// WebViewのコールバック.
	/// </summary>
	public interface IWebViewCallback
	{
		/// <summary>
		/// Loads the start.
		/// </summary>
		/// <param name="url">URL.</param>
		void onLoadStart(string url);

		/// <summary>
		/// Loads the finish.
		/// </summary>
		/// <param name="url">URL.</param>
		void onLoadFinish(string url);

		/// <summary>
		/// Loads the fail.
		/// </summary>
		/// <param name="url">URL.</param>
		void onLoadFail(string url);
	}
}
