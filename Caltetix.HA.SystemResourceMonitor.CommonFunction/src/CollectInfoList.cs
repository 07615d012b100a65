/*
 * Keeps a bounded history of collection batches, each batch a list of CollectInfo, in a dictionary
 * keyed 1 to N where a higher key is newer. AddCollectList opens a new newest batch,
 * SetCollectList appends to it, and once the maximum count is reached the oldest batch is shifted
 * out. Readers get the whole history oldest first, or only the newest batch.
 */
using System;
using System.Collections.Generic;
using Caltetix.HA.MidBase.Core;

namespace Caltetix.HA.SystemResourceMonitor.CommonFunction
{
	/// <summary>
	/// 過去コレクト結果を格納します。
	/// </summary>
	public class CollectInfoList
	{

		/// <summary>
		/// コレクト結果リストの数を返します。
		/// </summary>
		public int Count { get { return collectList.Count; } }

		/// <summary>
		/// 最大格納数
		/// </summary>
		private int maxCollectListCount;
		/// <summary>
		/// コレクト結果ディクショナリです。Keyは格納順番です。
		/// </summary>
		private Dictionary<int, List<CollectInfo>> collectList = new Dictionary<int, List<CollectInfo>>();


		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="maxCollectListCount">最大格納数</param>
		public CollectInfoList(int maxCollectListCount)
		{
			// Key 1 exists from the start, so SetCollectList has a batch to fill before any
			// AddCollectList call.
			this.maxCollectListCount = maxCollectListCount;
			//空のCollectInfoリストを用意しておく。
			collectList[1] = new List<CollectInfo>();
		}

		/// <summary>
		/// Keys stay contiguous from 1 to Count. Example with a maximum of 3 and keys 1..3: rolling
		/// moves 2 to 1 and 3 to 2 and drops 3, then a fresh list goes in at 3. A maximum of 0 or 1
		/// keeps a single batch, replaced on each call.
		/// </summary>
		public void AddCollectList()
		{
			//現在数
			int num = collectList.Count;
			//最大格納数に達しているときは、先にデータをずらす
			if (maxCollectListCount <= num)
			{
				//一つずつずらす
				RollingCollectList();
				//データを入れ込む
				collectList[num] = new List<CollectInfo>();
			}
			//足りないときは、追加する
			else
			{
				collectList[++num] = new List<CollectInfo>();
			}

		}

		public void SetCollectList(CollectInfo collectInfo)
		{
			// Count equals the highest key only because keys stay contiguous from 1, so this is
			// the newest batch.
			collectList[collectList.Count].Add(collectInfo);
		}

		public List<CollectInfo> GetAllCollectList()
		{
			//全部返す
			List<CollectInfo> collects = new List<CollectInfo>();
			foreach (int num in GetKeys())
			{
				// GetKeys returns the keys sorted, so the result runs from the oldest batch to the
				// newest.
				collects.AddRange(collectList[num]);
			}
			return collects;
		}

		/// <summary>
		/// 最新のコレクト結果を返します
		/// </summary>
		public List<CollectInfo> GetNewCollectList()
		{
			// Returns the stored list itself, so later SetCollectList calls show up in it.
			List<int> keys = GetKeys();
			//最新のリストを返す。
			return keys.Count == 0 ? new List<CollectInfo>() : collectList[keys[keys.Count - 1]];
		}

		/// <summary>
		/// 全データをクリアします
		/// </summary>
		public void AllClear()
		{
			//全て削除
			collectList.Clear();
			//空のCollectInfoリストを用意しておく。
			collectList[1] = new List<CollectInfo>();
		}

		/// <summary>
		/// 指定したリソースに対するコレクト結果をディクショナリに格納したものを返します
		/// </summary>
		/// <param name="tableName">指定したリソース名</param>
		public static List<List<ITable>> GetCollectInfos(string tableName, List<CollectInfo> collectList)
		{
			List<List<ITable>> tables = new List<List<ITable>>();
			foreach (CollectInfo collectInfo in collectList)
			{
				// A CollectInfo without this table name makes the dictionary indexer throw
				// KeyNotFoundException.
				tables.Add(collectInfo.Collects[tableName]);
			}
			return new List<List<ITable>>(tables);
		}


		/// <summary>
		/// キーをコレクト順にソートしたリストを返します
		/// </summary>
		private List<int> GetKeys()
		{
			List<int> keys = new List<int>();
			foreach (int key in collectList.Keys)
			{
				keys.Add(key);
			}
			keys.Sort();
			return keys;
		}

		/// <summary>
		/// データを一つずつずらします
		/// </summary>
		private void RollingCollectList()
		{
			List<int> keys = GetKeys();

			// Each key takes the next key's list, so the list held at the lowest key is dropped.
			for (int i = 0; i < keys.Count - 1;i++)
			{
				collectList[keys[i]] = collectList[keys[i + 1]];
			}
			collectList.Remove(keys[keys.Count - 1]);
		}
	}
}
