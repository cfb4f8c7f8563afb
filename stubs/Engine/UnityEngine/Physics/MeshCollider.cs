// Stand-in for UnityEngine.Collider / MeshCollider (Unity engine): stored values, no physics.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }
	}
}
