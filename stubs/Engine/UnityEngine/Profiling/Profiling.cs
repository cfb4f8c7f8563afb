// Stand-in for UnityEngine.Profiling (Unity engine): samplers that measure nothing.
namespace UnityEngine.Profiling
{
	public class Sampler
	{
		public string name { get; protected set; }
	}

	public sealed class CustomSampler : Sampler
	{
		public static CustomSampler Create(string name) { return new CustomSampler { name = name }; }
		public void Begin() { }
		public void End() { }
	}
}
