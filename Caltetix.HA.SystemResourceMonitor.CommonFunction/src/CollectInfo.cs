using System;
using System.Collections.Generic;
using Caltetix.HA.MidBase.Core;

namespace Caltetix.HA.SystemResourceMonitor.CommonFunction
{
	/// <summary>
	/// インスタンスの、コレクト結果格納用クラスです。
	/// </summary>
	public class CollectInfo
	{
		/// <summary>
		/// コレクト時間
		/// </summary>
		public DateTime Time { get; private set; }
		/// <summary>
		/// コレクト結果リスト
		/// </summary>
		public Dictionary<string, List<ITable>> Collects { get; private set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="time">コレクト時間</param>
		/// <param name="collects">コレクト結果リスト</param>
		public CollectInfo(DateTime time, Dictionary<string, List<ITable>> collects)
		{
			// The dictionary is kept by reference, so later changes made through the caller's
			// dictionary also show up in Collects.
			this.Time = time;
			this.Collects = collects;
		}
	}
}
