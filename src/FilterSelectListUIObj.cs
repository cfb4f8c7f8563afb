/*
 * Fills one row of a filter list with its label. The first overload sets the toggle and resets the
 * text color tween to one end according to whether the row is selected. The second pins both ends
 * of the tween to one fixed color, so the label keeps that color.
 */
using UnityEngine;
using UnityEngine.UI;
using ValriZo;

/// <summary>
/// 過濾列表物件
/// </summary>
public class FilterSelectListUIObj : MonoBehaviour
{
    [SerializeField]
    private Text _text;
    [SerializeField]
    private Toggle _toggle;
    [SerializeField]
    private ArkColorTween _textColorTween;

    /// <summary>
    /// 物件設置
    /// </summary>
    /// <param name="text">顯示文字</param>
    /// <param name="isOn">是否打開</param>
    public void Setup(string text, bool isOn)
    {
        _text.text = text;

        _toggle.isOn = (isOn);

        if(isOn)
            _textColorTween.ResetViewToTo();
        else
            _textColorTween.ResetViewToFrom();
    }

    /// <summary>
    /// 物件設置
    /// </summary>
    /// <param name="text">顯示文字</param>
    /// <param name="color">設定顏色</param>
    public void Setup(string text, Color color)
    {
        _text.text = text;
        _text.color = color;
        // Giving From and To the same color leaves the tween no range to change the label's color
        // over.
        _textColorTween.From = color;
        _textColorTween.To = color;
    }
}
