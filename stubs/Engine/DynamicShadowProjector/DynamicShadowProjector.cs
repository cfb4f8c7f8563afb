// Stand-in for Dynamic Shadow Projector (DynamicShadowProjector.DrawTargetObject, ShadowTextureRenderer): the target is stored, no shadow is drawn.
using UnityEngine;

namespace DynamicShadowProjector
{
	public class DrawTargetObject : MonoBehaviour
	{
		public Transform target { get; set; }
	}

	public class ShadowTextureRenderer : MonoBehaviour
	{
	}
}
