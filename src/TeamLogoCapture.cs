/*
 * Renders the local team's logo through an off-screen camera into a render texture, shrinks the
 * capture to a 72 by 72 PNG and sends it as Base64 together with the logo's part and color
 * settings. Start creates the protocol object, the render texture and the camera wiring, and
 * Update keeps the logo's size matched to the canvas scale. A find-logo request whose response is
 * null or empty starts the capture coroutine, and that coroutine's callback sends the save
 * request.
 */
using UnityEngine;
using VeldaNo;

public class TeamLogoCapture : MonoBehaviour
{
    private TeamSystem TeamSystemProtocol;
    public TeamLogoUIObj TeamLogoUIObJ;
    [SerializeField]
    private Camera CaptureCamera;
    private RenderTexture RenderTextureImg;
    Vector2 RENDER_TEXTURE_SIZE = new Vector2(400, 400);
    Vector2 SCALE_DOWN_TEXTURE_SIZE = new Vector2(72, 72);
    private RectTransform CanvasScale;
    private Vector2 _standardRatio = new Vector2(0.05f, 0.05f);
    public Vector2 Ratio;
    public Vector2 PreRatio;

    void Start()
    {
        TeamSystemProtocol = new TeamSystem();
        TeamSystemProtocol.OnFindLogoImageResponse += OnFindLogoImageResponse;

        CanvasScale = GetComponent<RectTransform>();

        TeamLogoUIObJ.gameObject.transform.localPosition = new Vector3(0, 0, 30);
        // Texture size follows the logo's current size relative to 400, e.g. a 200 by 200 logo
        // gives a 200 by 200 texture (400 * 200 / 400); it is taken before the resize on the next
        // lines changes the logo.
        RenderTextureImg = new RenderTexture((int)(RENDER_TEXTURE_SIZE.x * TeamLogoUIObJ.GetComponent<RectTransform>().sizeDelta.x / 400), (int)(RENDER_TEXTURE_SIZE.y * TeamLogoUIObJ.GetComponent<RectTransform>().sizeDelta.y / 400), 0);
        CaptureCamera.targetTexture = RenderTextureImg;
        // The camera stays off between captures and is switched on only while the capture
        // coroutine runs.
        CaptureCamera.enabled = false;
        GetComponent<Canvas>().worldCamera = CaptureCamera;
        SetAccordingRatioModifyPanelSetting();
    }

    // Update is called once per frame
    void Update()
    {
        SetAccordingRatioModifyPanelSetting();
    }

    private void SetAccordingRatioModifyPanelSetting()
    {
        var CanvasScaleV2 = new Vector2(CanvasScale.localScale.x, CanvasScale.localScale.y);
        // Dividing the base ratio by the canvas scale keeps the logo at a constant size in world
        // space, e.g. a canvas scale of 0.01 gives a ratio of 5, so the logo becomes 2000 by 2000
        // (400 * 5), which is 20 world units either way.
        Ratio = _standardRatio / CanvasScaleV2;
        // Returns early when the ratio is unchanged since the last call, so the logo is resized
        // only when the canvas scale changes.
        if (PreRatio == Ratio)
            return;
        TeamLogoUIObJ.GetComponent<RectTransform>().sizeDelta = new Vector2(RENDER_TEXTURE_SIZE.x * Ratio.x, RENDER_TEXTURE_SIZE.y * Ratio.y);
        PreRatio = Ratio;
    }

    private void OnDestroy()
    {
        TeamSystemProtocol.ClearAllCallback();
        TeamSystemProtocol = null;
    }

    public void OnSendFindLogoImage()
    {
        TeamSystemProtocol.SendFindLogoImage(DataMgr.Inst.MyTeam.Logo.Frame, DataMgr.Inst.MyTeam.Logo.FrameColor,
            DataMgr.Inst.MyTeam.Logo.Pattern, DataMgr.Inst.MyTeam.Logo.PatternColor,
            DataMgr.Inst.MyTeam.Logo.Trimming, DataMgr.Inst.MyTeam.Logo.TrimmingColor);
    }

    private void OnFindLogoImageResponse(string data)
    {
        if (string.IsNullOrEmpty(data))
        {
            OnCaptureTeamLogo();
        }
    }

    public void OnCaptureTeamLogo()
    {
        StartCoroutine(CR_CaptureTeamLogo());
    }

    public System.Collections.IEnumerator CR_CaptureTeamLogo()
    {
        CaptureCamera.enabled = true;

        yield return TeamLogoFactoryTool.CaptureByRenderTexture(RenderTextureImg, OnCaptureTeamLogoResponse);

        CaptureCamera.enabled = false;
    }

    public void OnCaptureTeamLogoResponse(Texture2D tex)
    {
        string strLogoImg = System.Convert.ToBase64String(
            TeamLogoFactoryTool.ScaleTexture(tex, (int)SCALE_DOWN_TEXTURE_SIZE.x, (int)SCALE_DOWN_TEXTURE_SIZE.y).EncodeToPNG());
        TeamSystemProtocol.SendSaveLogoImage(DataMgr.Inst.MyTeam.Logo.Frame, DataMgr.Inst.MyTeam.Logo.FrameColor,
            DataMgr.Inst.MyTeam.Logo.Pattern, DataMgr.Inst.MyTeam.Logo.PatternColor,
            DataMgr.Inst.MyTeam.Logo.Trimming, DataMgr.Inst.MyTeam.Logo.TrimmingColor,
            strLogoImg);
    }

    private void TestDebug()
    {
        Debug.Log("TeamLogoCapture  CanvasScale :" + CanvasScale.localScale.x + "   " + CanvasScale.localScale.y);
        Debug.Log("TeamLogoCapture  Ratio :" + Ratio);
        Debug.Log("TeamLogoCapture  TeamLogoUIObJ :" + TeamLogoUIObJ.GetComponent<RectTransform>().sizeDelta.x + "   " + TeamLogoUIObJ.GetComponent<RectTransform>().sizeDelta.y);
    }
}
