/*
 * Spins its object about the Y axis by 100 degrees per second, updated every frame.
 */
using UnityEngine;

public class Rotate : MonoBehaviour
{
    Vector3 angle;

    private void Start()
    {
        angle = transform.eulerAngles;
    }

    private void Update()
    {
        angle.y += (Time.deltaTime * 100);
        transform.eulerAngles = angle;
    }
}
