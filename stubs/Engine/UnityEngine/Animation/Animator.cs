// Stand-in for UnityEngine.Animator / AnimatorStateInfo (Unity engine): the requested state name is stored, nothing animates.
namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal string m_Name;
		public bool IsName(string name) { return m_Name == name; }
	}

	public class Animator : Behaviour
	{
		string m_State;

		public void SetTrigger(string name) { }
		public void Play(string stateName, int layer, float normalizedTime) { m_State = stateName; }
		public void CrossFade(string stateName, float normalizedTransitionDuration) { m_State = stateName; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { m_Name = m_State }; }
	}
}
