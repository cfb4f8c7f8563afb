/*
 * Builds a string table from JSON text, one entry per top-level field, with each value read as a
 * string.
 */
using System.Collections.Generic;

namespace ValriZo
{
	public class MLCA_String:IBaseMLCA<string>
	{
		public MLCA_String(MultiLangConfig targetConfig):base(targetConfig)
		{
		}

		protected override Dictionary<string, string> analyze (string data)
		{
			Dictionary<string,string> result = new Dictionary<string, string> ();

			JSON json = new JSON ();
			json.serialized = data;
			foreach (string key in json.fields.Keys) {
				result.Add (key, json.ToString (key));
			}

			return result;
		}
	}
}
