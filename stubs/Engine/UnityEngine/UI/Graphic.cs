// Stand-in for the Unity UI package's graphics (UnityEngine.UI.Graphic, MaskableGraphic, Text, Image, RawImage,
// Mask, GraphicRaycaster) and UnityEngine.Canvas/CanvasGroup: plain stored values, nothing is drawn.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public enum RenderMode
	{
		ScreenSpaceOverlay = 0,
		ScreenSpaceCamera = 1,
		WorldSpace = 2
	}

	public sealed class Canvas : Behaviour
	{
		public RenderMode renderMode { get; set; }
		public Camera worldCamera { get; set; }
		public int sortingOrder { get; set; }
		public bool overrideSorting { get; set; }
	}

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
		public bool ignoreParentGroups { get; set; }
	}
}

namespace UnityEngine.UI
{
	public enum CanvasUpdate
	{
		Prelayout = 0,
		Layout = 1,
		PostLayout = 2,
		PreRender = 3,
		LatePreRender = 4,
		MaxUpdateValue = 5
	}

	[RequireComponent(typeof(RectTransform))]
	[DisallowMultipleComponent]
	public abstract class Graphic : UIBehaviour
	{
		public virtual Color color { get; set; } = Color.white;
		public virtual bool raycastTarget { get; set; } = true;
		public virtual Material material { get; set; }
		public RectTransform rectTransform { get { return transform as RectTransform; } }

		public virtual void SetVerticesDirty() { }
		public virtual void SetNativeSize() { }
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class TextGenerator
	{
		public int fontSizeUsedForBestFit { get; internal set; }
	}

	public class Text : MaskableGraphic
	{
		string m_Text = "";
		TextGenerator m_TextCache;

		public virtual string text
		{
			get { return m_Text; }
			set { m_Text = value ?? ""; }
		}

		public Font font { get; set; }
		public int fontSize { get; set; } = 14;
		public FontStyle fontStyle { get; set; }
		public TextAnchor alignment { get; set; }
		public bool resizeTextForBestFit { get; set; }
		public int resizeTextMaxSize { get; set; } = 40;

		// No glyphs are laid out: best fit keeps the set font size, up to the maximum.
		public TextGenerator cachedTextGenerator
		{
			get
			{
				if (m_TextCache == null)
					m_TextCache = new TextGenerator();
				m_TextCache.fontSizeUsedForBestFit = resizeTextForBestFit ? Math.Min(fontSize, resizeTextMaxSize) : fontSize;
				return m_TextCache;
			}
		}
	}

	public class Image : MaskableGraphic
	{
		public enum Type
		{
			Simple = 0,
			Sliced = 1,
			Tiled = 2,
			Filled = 3
		}

		float m_FillAmount = 1f;

		public Sprite sprite { get; set; }
		public Type type { get; set; }
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }

		public override void SetNativeSize()
		{
			RectTransform rt = rectTransform;
			if (sprite != null && rt != null)
				rt.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
		}
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture { get; set; }

		public override void SetNativeSize()
		{
			RectTransform rt = rectTransform;
			if (texture != null && rt != null)
				rt.sizeDelta = new Vector2(texture.width, texture.height);
		}
	}

	public class Mask : UIBehaviour
	{
	}

	/// <summary>
	/// This raycaster has no Raycast method, while Unity's finds the graphics under a pointer
	/// position for the event system.
	/// </summary>
	public class GraphicRaycaster : UIBehaviour
	{
	}
}
