/*
 * Fills one team buff row from a TeamBuffSetting and forwards its buy button to TeamBuffUIHandler.
 * The static SetBuffUI picks the icon and writes two overlaid texts, one for the words and one for
 * just the number. The handler's buy window reuses SetBuffUI as well. Setup must run before
 * OnClick_Buy, because the click uses the handler and buff ID stored there.
 */
using ValriZo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This class is used to manage all team buff ui object's data 
/// (include button click callback)
/// </summary>
public class TeamBuffUIObj : MonoBehaviour
{
    [SerializeField] private VariableImage _buffIcon = null;
    [SerializeField] private Text _desc = null;
    [SerializeField] private Text _desc_Num = null;
    
    [SerializeField] private GameObject _leftTimeRoot = null;
    [SerializeField] private Text _leftTimeText = null;

    [SerializeField] private GameObject _buyBtnRoot = null;
    [SerializeField] private GameObject _canNotBuyBtnRoot = null;

    private VeldaNo.TeamBuffUIHandler _teamBuffUIHandler = null;
    private string _buffID = null;

    /// <summary>
    /// The coin boost is checked first. Coins only uses sprite 0, coins plus experience uses sprite
    /// 2 with the experience line appended after a newline, and experience only uses sprite 1. A
    /// buff with neither boost above zero only logs an error and leaves the texts and icon as they
    /// were.
    /// </summary>
    public static void SetBuffUI(VeldaNo.TeamBuffSetting targetBuff, 
        VariableImage buffIcon, Text desc, Text desc_Num)
    {
        // 團體成員獲得指定百分比的SD金幣提升
        var text_buff10 = ISingleton<VeldaNo.UIConfigMgr>.Inst.GetText(
            VeldaNo.UIConfigType.TeamConfig, "buff_10");
        // 團體成員獲得指定百分比的經驗提升
        var text_buff11 = ISingleton<VeldaNo.UIConfigMgr>.Inst.GetText(
            VeldaNo.UIConfigType.TeamConfig, "buff_11");
        
        var sdMoneyUp = targetBuff.SDCoinUp > 0;
        var expUp = targetBuff.TeamExpUp > 0;
        if (sdMoneyUp)
        {
            GetBuffDescStr(text_buff10, targetBuff.SDCoinUp, 
                out var descStr, out var descNumStr);
            desc.text = descStr;
            desc_Num.text = descNumStr;
            
            // 錢跟經驗的buff，這部分只有錢
            if (targetBuff.TeamExpUp <= 0)
            {
                buffIcon.ChangeSprite(0);
            }
            // 錢跟經驗的buff，這部分有錢也有經驗
            else
            {
                buffIcon.ChangeSprite(2);
                GetBuffDescStr(text_buff11, targetBuff.TeamExpUp, 
                    out descStr, out descNumStr);
                desc.text += "\n" + descStr;
                desc_Num.text += "\n" +  descNumStr;
            }
        }
        else if(expUp)
        {
            buffIcon.ChangeSprite(1);
                
            GetBuffDescStr(text_buff11, targetBuff.TeamExpUp, 
                out var descStr, out var descNumStr);
            desc.text = descStr;
            desc_Num.text = descNumStr;
        }
        else
        {
            Debug.LogError("Invalid team buff");
        }
    }
    
    /// <summary>
    /// Both outputs format the same template with #ffffff00, which is white at zero alpha, so they
    /// lay out identically: desc hides the number, and desc_Num hides everything except the number.
    /// For template "Gain {0}%" and value 10, desc is "Gain
    /// &lt;color=#ffffff00&gt;10&lt;/color&gt;%" and desc_Num is "&lt;color=#ffffff00&gt;Gain
    /// &lt;/color&gt;10&lt;color=#ffffff00&gt;%&lt;/color&gt;".
    /// </summary>
    private static void GetBuffDescStr(string text, int value, out string desc, out string desc_Num)
    {
        // 這樣設置會讓數字與前後的字距離一致，中間的空格就不會黏黏的
        desc = string.Format(text, $"<color=#ffffff00>{value}</color>");
        desc_Num = $"<color=#ffffff00>{string.Format(text, $"</color>{value}<color=#ffffff00>")}</color>";
    }

    #region unity functions

    private void OnDestroy()
    {
        _teamBuffUIHandler = null;
    }

    #endregion

    #region public functions

    // leftTime若為空字串代表未開通注，若有時間資訊則會進行顯示
    public void Setup(VeldaNo.TeamBuffUIHandler teamBuffUIHandler, string buffID,
        VeldaNo.TeamBuffSetting teamBuff, bool canBuy, string leftTimeStr)
    {
        _teamBuffUIHandler = teamBuffUIHandler;
        _buffID = buffID;
        
        SetBuffUI(teamBuff, _buffIcon, _desc, _desc_Num);
        
        // canBuy decides which of the two button roots is active, and exactly one of them is
        // shown.
        if (canBuy)
        {
            _buyBtnRoot.SetActive(true);
            _canNotBuyBtnRoot.SetActive(false);
        }
        else
        {
            _buyBtnRoot.SetActive(false);
            _canNotBuyBtnRoot.SetActive(true);
        }
        
        if (string.IsNullOrEmpty(leftTimeStr))
        {
            _leftTimeRoot.SetActive(false);
        } 
        else
        {
            _leftTimeRoot.SetActive(true);
            _leftTimeText.text = leftTimeStr;
        }
    }

    #endregion
    
    #region on click functions

    public void OnClick_Buy()
    {
        _teamBuffUIHandler.ShowBuyWindow(_buffID);
    }

    #endregion
}
