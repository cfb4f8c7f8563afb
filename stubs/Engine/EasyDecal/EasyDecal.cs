// Stand-in for Easy Decal (ch.sycoforge.Decal.EasyDecal): the atlas region and renderer object are stored, no decal mesh is projected.
using UnityEngine;

namespace ch.sycoforge.Decal
{
	public class EasyDecal : MonoBehaviour
	{
		GameObject m_DecalRenderer;

		public int AtlasRegionIndex { get; set; }

		public GameObject DecalRenderer
		{
			get
			{
				if (m_DecalRenderer == null)
				{
					m_DecalRenderer = new GameObject("DecalRenderer");
					m_DecalRenderer.transform.SetParent(transform, false);
				}
				return m_DecalRenderer;
			}
		}
	}
}
