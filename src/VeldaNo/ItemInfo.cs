/*
 * Serializable item record built empty, from an id and owner, or from a JSON object.
 */
using System;

namespace VeldaNo
{
	[Serializable]
	public class ItemInfo
	{
		public string ID;
		public string Owner;
		/// <summary>
		/// 道具数量
		/// </summary>
		public int ItemCount;
		public int ItemAdded;

		public ItemType ItemType;

		public ItemInfo() { }

		/// <summary>
		/// Owner defaults to an empty string rather than null when only an id is given.
		/// </summary>
		public ItemInfo(string id, string owner = "") 
		{
			ID = id;
			Owner = owner;
		}

		/// <summary>
		/// ItemAdded is not read from JSON and stays 0 for items built this way.
		/// </summary>
		public ItemInfo(JSON json) 
		{
			ID = json.ToString ("id");
			Owner = json.ToString ("owner");
			ItemCount = json.ToInt ("amount");

			ItemType = (ItemType)json.ToInt ("type");
		}
	}
}
