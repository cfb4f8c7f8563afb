/*
 * Makes the attached camera draw every object with the shader found by name, on a solid black
 * background with opaque objects sorted front to back. On destruction it returns the camera to
 * skybox clearing with no replacement shader.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class OverDrawDisplayer : MonoBehaviour
{
    private Shader _overDrawShader;

    private void Start()
    {
        _overDrawShader = Shader.Find("Hidden/OverDraw");

        Camera camera = this.GetComponent<Camera>();
        camera.clearFlags = CameraClearFlags.SolidColor;
        camera.backgroundColor = Color.black;
        camera.SetReplacementShader(_overDrawShader, "");
        camera.opaqueSortMode = UnityEngine.Rendering.OpaqueSortMode.FrontToBack;
    }

    private void OnDestroy()
    {
        Camera camera = this.GetComponent<Camera>();
        camera.clearFlags = CameraClearFlags.Skybox;
        camera.backgroundColor = Color.black;
        camera.SetReplacementShader(null, "");
    }

}
