// Stand-in for Cinemachine (Cinemachine.CinemachineVirtualCamera): a virtual camera with stored settings, it drives no camera.
using UnityEngine;

namespace Cinemachine
{
	public class CinemachineVirtualCamera : MonoBehaviour
	{
		public Transform Follow { get; set; }
		public Transform LookAt { get; set; }
		public int Priority { get; set; } = 10;
	}
}
