// Part of the Unity UI package stand-in: the parts Unity's default controls (GameObject > UI menu) carry and a prefab
// file would hold, for controls made without a prefab file: a Selectable gets an Image as its target graphic,
// an InputField a child Text as its text component. For the engine stand-in's prefab builder (EngineAssets).
namespace UnityEngine.UI
{
	internal static class DefaultControlParts
	{
		internal static void Add(Component c)
		{
			Selectable s = c as Selectable;
			if (s == null)
				return;
			if (s.targetGraphic == null)
				s.targetGraphic = s.GetComponent<Graphic>() ?? s.gameObject.AddComponent<Image>();
			InputField f = s as InputField;
			if (f != null && f.textComponent == null)
			{
				GameObject text = new GameObject("Text", typeof(RectTransform));
				text.transform.SetParent(f.transform, false);
				f.textComponent = text.AddComponent<Text>();
			}
		}
	}
}
