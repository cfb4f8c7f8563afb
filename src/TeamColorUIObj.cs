/*
 * Paints one selectable colour swatch for the team logo editor and reports clicks to the handler
 * given in Setup, so Setup must run before OnSelect. Gradient entries turn on the gradient effect
 * over a white image, while plain entries turn it off and tint the image directly.
 */
using VeldaNo;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class TeamColorUIObj : MonoBehaviour
{
    [SerializeField] private Gradient gradient;
    [SerializeField] private Image img;

    public ColorDataInfo colorInfo { get; private set; }

    private TeamLogoUIHandler teamLogoUIHandler;
    private Color coverColor;

    public void Setup(TeamLogoUIHandler _teamLogoUIHandler, ColorDataInfo _colorInfo)
    {
        teamLogoUIHandler = _teamLogoUIHandler;
        colorInfo = _colorInfo;
        // Any other ColorState leaves the swatch as it was.
        if (colorInfo.ColorState == TeamLogoStruct.ColorState.Gradient)
        {
            gradient.enabled = true;
            img.color = Color.white;

            coverColor = colorInfo.ColorStruct.color1;
            gradient.Vertex1 = coverColor;
            coverColor = colorInfo.ColorStruct.color0;
            gradient.Vertex2 = coverColor;
        }
        else if (colorInfo.ColorState == TeamLogoStruct.ColorState.Normal)
        {
            gradient.enabled = false;
            coverColor = colorInfo.ColorStruct.color0;
            img.color = coverColor;
        }
    }

    public void OnSelect()
    {
        teamLogoUIHandler.OnBtnColorSelect(gameObject, colorInfo);
    }
}
