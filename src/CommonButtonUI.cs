/*
 * Button appearance: the label is set either directly or through a text lookup on UIConfigMgr, and
 * the background colour picks the sprite index, the outline colour and whether the background
 * takes raycasts. Start applies the serialized colour once, and each later SetColor overwrites it,
 * so GetColor returns the last colour set.
 */
using UnityEngine;
using UnityEngine.UI;
using VeldaNo;
using ValriZo;

public class CommonButtonUI : MonoBehaviour
{
    [SerializeField]
    BtnBGColor _bgColor;
    [SerializeField]
    VariableImage _bg;
    [SerializeField]
    Text _text;
    [SerializeField]
    Outline _outline;

    void Start ()
    {
        SetColor(_bgColor);
    }

    public void Set(string text, BtnBGColor bgColor)
    {
        SetText(text);
        SetColor(bgColor);
    }
    public void Set(UIConfigType textType, string text_id, BtnBGColor bgColor)
    {
        SetText(textType, text_id);
        SetColor(bgColor);
    }

    public void SetText(string text)
    {
        _text.text = text;
    }

    public void SetText(UIConfigType type, string id)
    {
        SetText(ISingleton<UIConfigMgr>.Inst.GetText(type, id));
    }

    public void SetColor(BtnBGColor bgColor)
    {
        _bg.ChangeSprite((int)bgColor, false);
        _outline.effectColor = ISingleton<UIConfigMgr>.Inst.UIConfig.GetBtnTextOutlineColor(bgColor);
        // A grey background stops taking raycasts, so the button ignores clicks on it.
        _bg.Target.raycastTarget = (bgColor != BtnBGColor.Grey);
        _bgColor = bgColor;
    }

    public BtnBGColor GetColor()
    {
        return _bgColor;
    }
}
