/*
 * Draws a team logo from layered UI images: either one special image, or a frame, pattern and
 * trimming stacked together and colored from the UI config. Setup stores the logo and calls
 * LoadSource, which looks up each part's sprite by icon name and each color by key through the
 * UIConfigMgr singleton. The RecEdit methods preview one chosen sprite or color while keeping the
 * other layers visible, and they never touch the stored logo. Because of that,
 * ResetAppearanceToDefault can restore the logo just by reloading it.
 */
using UnityEngine;
using UnityEngine.UI;

public class TeamLogoUIObj : MonoBehaviour
{
	/// <summary>
	/// Logo last passed to Setup. LoadSource reads it, so LoadSource and ResetAppearanceToDefault
	/// need Setup to have run first.
	/// </summary>
	private VeldaNo.TeamLogo _teamLogo;

	public Image ImgFrame;

	[SerializeField]
	private UnityEngine.UI.Extensions.Gradient Gradient;

	[SerializeField]
	private Image ImgPattern;

	[SerializeField]
	private Image ImgTrimming;

	[SerializeField]
	private Image ImgSpecial;

	/// <summary>
	/// Scratch holder for the color being applied. Each write is copied straight into a gradient
	/// vertex or an image color.
	/// </summary>
	private Color CoverColor;

	public void Setup(VeldaNo.TeamLogo teamLogo)
	{
		_teamLogo = teamLogo;
		LoadSource();
	}

	public void SetupNone()
	{
		SetImg(ImgFrame, false);
		SetImg(ImgPattern, false);
		SetImg(ImgTrimming, false);
		SetImg(ImgSpecial, false);
	}

	public void LoadSource()
	{
		// A non-negative Special index takes priority: the three layered parts are hidden and only
		// the special image shows. Example: Special = 3 shows special icon 3 and ignores Frame,
		// Pattern and Trimming, while Special = -1 takes the layered branch.
		if (_teamLogo.Special >= 0)
		{
			SetImg(ImgFrame, active: false);
			SetImg(ImgPattern, active: false);
			SetImg(ImgTrimming, active: false);
			SetImg(ImgSpecial, active: true, VeldaNo.TeamLogoPart.Special, _teamLogo.Special);
		}
		else
		{
			SetImg(ImgFrame, active: true, VeldaNo.TeamLogoPart.Frame, _teamLogo.Frame);
			SetImg(ImgPattern, active: true, VeldaNo.TeamLogoPart.Pattern, _teamLogo.Pattern);
			SetImg(ImgTrimming, active: true, VeldaNo.TeamLogoPart.Trimming, _teamLogo.Trimming);
			SetImg(ImgSpecial, active: false);
			// The frame color comes as a two-color gradient; pattern and trimming each get a
			// single tint.
			SetColor(ImgFrame, VeldaNo.TeamLogoStruct.ColorState.Gradient, _teamLogo.FrameColor);
			SetColor(ImgPattern, VeldaNo.TeamLogoStruct.ColorState.Single, _teamLogo.PatternColor);
			SetColor(ImgTrimming, VeldaNo.TeamLogoStruct.ColorState.Single, _teamLogo.TrimmingColor);
		}
	}

	/// <summary>
	/// Visibility-only overload that leaves sprite and color alone. It writes enabled only when the
	/// value differs.
	/// </summary>
	private void SetImg(Image img, bool active)
	{
		if (img != null && img.enabled != active)
		{
			img.enabled = active;
		}
	}

	/// <summary>
	/// Preview overload that takes a ready sprite from editor data instead of looking one up by
	/// part and key.
	/// </summary>
	private void SetImg(Image img, bool active, Sprite sprite)
	{
		if (img != null)
		{
			img.enabled = active;
			if (active)
			{
				img.sprite = sprite;
			}
		}
	}

	/// <summary>
	/// The sprite is found in the team logo config by the name TeamLogoStruct.GetIconName builds
	/// from part and key. A hidden image keeps whatever sprite it had.
	/// </summary>
	private void SetImg(Image img, bool active, VeldaNo.TeamLogoPart teamLogoPart = VeldaNo.TeamLogoPart.Max, int key = 0)
	{
		if (img != null)
		{
			img.enabled = active;
			if (active)
			{
				img.sprite = ValriZo.ISingleton<VeldaNo.UIConfigMgr>.Inst.TeamLogoConfig.GetIcon(VeldaNo.TeamLogoStruct.GetIconName(teamLogoPart, key));
			}
		}
	}

	private void SetColor(Image img, VeldaNo.TeamLogoStruct.ColorState colorState, int key)
	{
		if (img != null)
		{
			// A null lookup result leaves the image's current color unchanged.
			VeldaNo.TeamLogoStruct.ColorStruct teamLogoColor = ValriZo.ISingleton<VeldaNo.UIConfigMgr>.Inst.UIConfig.GetTeamLogoColor(colorState, key);
			if (teamLogoColor != null)
			{
				switch (colorState)
				{
				case VeldaNo.TeamLogoStruct.ColorState.Gradient:
					if ((bool)Gradient)
					{
						// color1 goes to Vertex1 and color0 to Vertex2. The img argument itself is
						// not tinted here, and nothing happens if there is no Gradient component.
						CoverColor = teamLogoColor.color1;
						Gradient.Vertex1 = CoverColor;
						CoverColor = teamLogoColor.color0;
						Gradient.Vertex2 = CoverColor;
					}
					break;
				case VeldaNo.TeamLogoStruct.ColorState.Single:
					CoverColor = teamLogoColor.color0;
					img.color = CoverColor;
					break;
				}
			}
		}
	}

	public void ResetAppearanceToDefault()
	{
		LoadSource();
	}

	/// <summary>
	/// Layer visibility follows LoadSource: a special preview hides the other three layers, and any
	/// other part shows the three layers and hides special.
	/// </summary>
	public void RecEditTextureSetup(VeldaNo.TeamLogoPart part, VeldaNo.ElementDataInfo data)
	{
		switch (part)
		{
		case VeldaNo.TeamLogoPart.Frame:
			SetImg(ImgFrame, active: true, data.Img);
			SetImg(ImgPattern, active: true);
			SetImg(ImgTrimming, active: true);
			SetImg(ImgSpecial, active: false);
			break;
		case VeldaNo.TeamLogoPart.Pattern:
			SetImg(ImgFrame, active: true);
			SetImg(ImgPattern, active: true, data.Img);
			SetImg(ImgTrimming, active: true);
			SetImg(ImgSpecial, active: false);
			break;
		case VeldaNo.TeamLogoPart.Trimming:
			SetImg(ImgFrame, active: true);
			SetImg(ImgPattern, active: true);
			SetImg(ImgTrimming, active: true, data.Img);
			SetImg(ImgSpecial, active: false);
			break;
		case VeldaNo.TeamLogoPart.Special:
			SetImg(ImgFrame, active: false);
			SetImg(ImgPattern, active: false);
			SetImg(ImgTrimming, active: false);
			SetImg(ImgSpecial, active: true, data.Img);
			break;
		}
	}

	public void RecEditColorSetup(VeldaNo.TeamLogoPart part, VeldaNo.ColorDataInfo data)
	{
		switch (part)
		{
		case VeldaNo.TeamLogoPart.Frame:
			// Same vertex mapping as SetColor: color1 to Vertex1, color0 to Vertex2.
			CoverColor = data.ColorStruct.color1;
			Gradient.Vertex1 = CoverColor;
			CoverColor = data.ColorStruct.color0;
			Gradient.Vertex2 = CoverColor;
			SetImg(ImgFrame, active: true);
			SetImg(ImgPattern, active: true);
			SetImg(ImgTrimming, active: true);
			SetImg(ImgSpecial, active: false);
			break;
		case VeldaNo.TeamLogoPart.Pattern:
			CoverColor = data.ColorStruct.color0;
			ImgPattern.color = CoverColor;
			SetImg(ImgFrame, active: true);
			SetImg(ImgPattern, active: true);
			SetImg(ImgTrimming, active: true);
			SetImg(ImgSpecial, active: false);
			break;
		case VeldaNo.TeamLogoPart.Trimming:
			CoverColor = data.ColorStruct.color0;
			ImgTrimming.color = CoverColor;
			SetImg(ImgFrame, active: true);
			SetImg(ImgPattern, active: true);
			SetImg(ImgTrimming, active: true);
			SetImg(ImgSpecial, active: false);
			break;
		// Special has no color, so nothing changes.
		case VeldaNo.TeamLogoPart.Special:
			break;
		}
	}
}
