// Stand-in for UnityEngine.Sprite (Unity engine): a texture region stored as plain values.
namespace UnityEngine
{
	public class Sprite : Object
	{
		Texture2D m_Texture;
		Rect m_Rect;

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { m_Texture = texture, m_Rect = rect };
		}

		public Rect rect { get { return m_Rect; } }
		public Texture2D texture { get { return m_Texture; } }
	}
}
