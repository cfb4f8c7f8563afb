// Stand-in for Unity-Logs-Viewer's Reporter (global namespace): the in-game log window draws nothing.
using UnityEngine;

public class Reporter : MonoBehaviour
{
	public bool show { get; set; }

	public void OnGUIDraw() { }
}
