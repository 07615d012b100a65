namespace Caltetix.HA.SystemResourceMonitor.CommonFunction
{
	/// <summary>
	/// バックグランド情報格納クラスです。
	/// </summary>
	public class BackgroundInfo
	{
		/// <summary>
		/// リソース名
		/// </summary>
		public string RscType { get; private set; }
		/// <summary>
		/// バックグランド情報
		/// </summary>
		public bool isBackGround { get; private set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="rsctype">リソース名</param>
		/// <param name="isbackground">バックグランド情報</param>
		public BackgroundInfo(string rsctype,bool isbackground = true)
		{
			// A new entry starts with background on unless false is passed.
			RscType = rsctype;
			isBackGround = isbackground;
		}

		/// <summary>
		/// バックグランド情報をセットします。
		/// </summary>
		/// <param name="isbackground">バックグランド情報</param>
		public void SetIsBackGround(bool isbackground)
		{
			// This is the only way to change the state after construction. Common.BackGroundOn and
			// BackGroundOff both go through here.
			isBackGround = isbackground;
		}
	}
}
