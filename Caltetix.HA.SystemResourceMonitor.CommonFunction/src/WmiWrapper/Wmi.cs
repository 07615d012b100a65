using System.Collections.Generic;
using System.Management;

namespace Caltetix.HA.SystemResourceMonitor.WmiWrapper
{
	/// <summary>
	/// WMI のインスタンス 1 件を保持するクラスです。
	/// </summary>
	public class Wmi
	{
		/// <summary>
		/// プロパティ名と値 (文字列、null は空文字) のディクショナリ
		/// </summary>
		public Dictionary<string, string> WmiObject { get; private set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="wmiObject">プロパティ名と値</param>
		public Wmi(Dictionary<string, string> wmiObject)
		{
			WmiObject = wmiObject;
		}

		/// <summary>
		/// 指定した WMI クラスのインスタンスをすべて取得します。
		/// </summary>
		/// <param name="className">WMI クラス名</param>
		/// <returns>インスタンスごとの Wmi のリスト</returns>
		/// <exception cref="WmiException">WMI の取得に失敗しました。</exception>
		public static List<Wmi> GetWmi(string className)
		{
			List<Wmi> wmiList = new List<Wmi>();
			try
			{
				using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM " + className))
				using (ManagementObjectCollection collection = searcher.Get())
				{
					foreach (ManagementBaseObject mo in collection)
					{
						Dictionary<string, string> obj = new Dictionary<string, string>();
						foreach (PropertyData property in mo.Properties)
						{
							obj[property.Name] = property.Value == null ? "" : property.Value.ToString();
						}
						wmiList.Add(new Wmi(obj));
					}
				}
			}
			catch (ManagementException ex)
			{
				throw new WmiException(ex.Message, (uint)ex.ErrorCode, className);
			}
			return wmiList;
		}
	}
}
