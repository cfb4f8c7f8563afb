// Stand-in for UnityEngine.Rendering (Unity engine): enums and a CommandBuffer that records nothing.
namespace UnityEngine.Rendering
{
	public enum ReflectionProbeUsage
	{
		Off = 0,
		BlendProbes = 1,
		BlendProbesAndSkybox = 2,
		Simple = 3
	}

	public enum LightProbeUsage
	{
		Off = 0,
		BlendProbes = 1,
		UseProxyVolume = 2
	}

	public enum ShadowCastingMode
	{
		Off = 0,
		On = 1,
		TwoSided = 2,
		ShadowsOnly = 3
	}

	public enum OpaqueSortMode
	{
		Default = 0,
		FrontToBack = 1,
		NoDistanceSort = 2
	}

	public enum CameraEvent
	{
		BeforeDepthTexture = 0,
		AfterDepthTexture = 1,
		BeforeImageEffects = 18,
		AfterImageEffects = 19,
		AfterEverything = 20
	}

	public enum BuiltinRenderTextureType
	{
		None = 0,
		CurrentActive = 1,
		CameraTarget = 2
	}

	public struct RenderTargetIdentifier
	{
		BuiltinRenderTextureType m_Type;

		public RenderTargetIdentifier(BuiltinRenderTextureType type) { m_Type = type; }

		public static implicit operator RenderTargetIdentifier(BuiltinRenderTextureType type) { return new RenderTargetIdentifier(type); }
	}

	public class CommandBuffer
	{
		public string name { get; set; }

		public void Blit(Texture source, RenderTargetIdentifier dest, Material mat) { }
		public void Clear() { }
		public void Release() { }
	}
}
