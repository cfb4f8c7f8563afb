// Stand-in for UnityEngine.ScriptableObject / TextAsset (Unity engine): data assets.
using System;
using System.Text;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = "";
			EngineMessages.SendToAsset(so, "Awake");
			EngineMessages.SendToAsset(so, "OnEnable");
			return so;
		}

		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;

		public TextAsset() : this("")
		{
		}

		public TextAsset(string text)
		{
			m_Bytes = Encoding.UTF8.GetBytes(text ?? "");
		}

		internal TextAsset(byte[] bytes)
		{
			m_Bytes = bytes ?? new byte[0];
		}

		public string text
		{
			get
			{
				int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
			}
		}

		public byte[] bytes
		{
			get { return m_Bytes; }
		}

		public override string ToString()
		{
			return text;
		}
	}
}
