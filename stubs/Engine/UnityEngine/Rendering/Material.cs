// Stand-in for UnityEngine.Material / Shader / ShaderVariantCollection (Unity engine): property values are stored, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum MaterialGlobalIlluminationFlags
	{
		None = 0,
		RealtimeEmissive = 1,
		BakedEmissive = 2,
		EmissiveIsBlack = 4
	}

	public class Shader : Object
	{
		// No shader files exist, so any name finds a blank placeholder shader.
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class ShaderVariantCollection : Object
	{
		bool m_WarmedUp;
		public bool isWarmedUp { get { return m_WarmedUp; } }
		public void WarmUp() { m_WarmedUp = true; }
	}

	// Named values kept in plain lists, so that Instantiate (a field-by-field clone) copies them.
	internal sealed class MaterialValues<T>
	{
		List<string> m_Names = new List<string>();
		List<T> m_Values = new List<T>();

		public bool Has(string name) { return m_Names.Contains(name); }

		public bool TryGet(string name, out T value)
		{
			int i = m_Names.IndexOf(name);
			value = i >= 0 ? m_Values[i] : default(T);
			return i >= 0;
		}

		public void Set(string name, T value)
		{
			int i = m_Names.IndexOf(name);
			if (i >= 0)
				m_Values[i] = value;
			else
			{
				m_Names.Add(name);
				m_Values.Add(value);
			}
		}

		public void CopyFrom(MaterialValues<T> other)
		{
			m_Names = new List<string>(other.m_Names);
			m_Values = new List<T>(other.m_Values);
		}
	}

	public class Material : Object
	{
		MaterialValues<float> m_Floats = new MaterialValues<float>();
		MaterialValues<Color> m_Colors = new MaterialValues<Color>();
		MaterialValues<Texture> m_Textures = new MaterialValues<Texture>();
		MaterialValues<Vector2> m_Scales = new MaterialValues<Vector2>();
		List<string> m_Keywords = new List<string>();

		Material() { }

		public Material(Shader shader) { this.shader = shader; }

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			globalIlluminationFlags = source.globalIlluminationFlags;
			m_Floats.CopyFrom(source.m_Floats);
			m_Colors.CopyFrom(source.m_Colors);
			m_Textures.CopyFrom(source.m_Textures);
			m_Scales.CopyFrom(source.m_Scales);
			m_Keywords.AddRange(source.m_Keywords);
		}

		public Shader shader { get; set; }
		public MaterialGlobalIlluminationFlags globalIlluminationFlags { get; set; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		/// <summary>
		/// True only for names already given a float, color or texture on this material; Unity asks
		/// the shader instead, so a property never set still counts there.
		/// </summary>
		public bool HasProperty(string name) { return m_Floats.Has(name) || m_Colors.Has(name) || m_Textures.Has(name); }
		public void SetFloat(string name, float value) { m_Floats.Set(name, value); }
		public float GetFloat(string name) { float v; m_Floats.TryGet(name, out v); return v; }
		public void SetColor(string name, Color value) { m_Colors.Set(name, value); }
		public Color GetColor(string name) { Color v; m_Colors.TryGet(name, out v); return v; }
		public void SetTexture(string name, Texture value) { m_Textures.Set(name, value); }
		public Texture GetTexture(string name) { Texture v; m_Textures.TryGet(name, out v); return v; }
		public void SetTextureScale(string name, Vector2 value) { m_Scales.Set(name, value); }
		public Vector2 GetTextureScale(string name) { Vector2 v; return m_Scales.TryGet(name, out v) ? v : Vector2.one; }
		public void EnableKeyword(string keyword) { if (!m_Keywords.Contains(keyword)) m_Keywords.Add(keyword); }
		public void DisableKeyword(string keyword) { m_Keywords.Remove(keyword); }
		public bool IsKeywordEnabled(string keyword) { return m_Keywords.Contains(keyword); }
		/// <summary>
		/// Always true and nothing is activated, while Unity activates the pass for drawing and can
		/// return false.
		/// </summary>
		public bool SetPass(int pass) { return true; }
	}
}
