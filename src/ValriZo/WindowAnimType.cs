/*
 * Enum of window animation choices: none, a tween, or a reverse-show tween.
 */
namespace ValriZo
{
	public enum WindowAnimType
	{
		None,
		Tween,
		ReverseShowTween,
	}
}
