// Stand-in for the Unity UI Extensions package's UnityEngine.UI.Extensions.Gradient effect: the two colours are stored,
// the mesh is not recoloured (its GradientDir/GradientMode enums live in the game's own src/UnityEngine/UI/Extensions/GradientEnums.cs).
using UnityEngine.UI;

namespace UnityEngine.UI.Extensions
{
	[AddComponentMenu("UI/Effects/Extensions/Gradient")]
	public class Gradient : BaseMeshEffect
	{
		public Color Vertex1 { get; set; } = Color.white;
		public Color Vertex2 { get; set; } = Color.black;

		public override void ModifyMesh(VertexHelper vh) { }
	}
}
