/*
 * Shows one probability row with the item type, item name and probability text, and provides the
 * shared name formatter that GachaCardObj also uses.
 */
using VeldaNo;
using UnityEngine;
using UnityEngine.UI;

public class GachaProbObj : MonoBehaviour
{
    public Text ItemType;
    public Text ItemName;
    public Text ProbText;



    public void Set(VeldaNo.GachaInfo.ProbObj probObj)
    {
        var uiCfgMgr = ValriZo.ISingleton<UIConfigMgr>.Inst;

        this.ItemType.text = uiCfgMgr.ItemTypeTextConfig.GetText(((int)probObj.Item.ItemType).ToString());
        this.ItemName.text = GetItemNameStr(probObj.Item);
        this.ProbText.text = probObj.Prob;
    }

    /// <summary>
    /// An owner's car name is appended in parentheses inside a color tag. Without an owner, any
    /// existing parenthesised part is wrapped instead, so Ball (Red) becomes Ball
    /// (&lt;color=#00ff00&gt;Red&lt;/color&gt;).
    /// </summary>
    public static string GetItemNameStr(VeldaNo.ItemInfo item)
    {
        // 取得 這個球有無特別的子資料
        var itemName = ValriZo.ISingleton<UIConfigMgr>.Inst.GetItemConfigHandler(item.ItemType).GetName(item.ID);

        if (!string.IsNullOrEmpty(item.Owner))
        {
            itemName += " (<color=#00ff00>" + ValriZo.ISingleton<UIConfigMgr>.Inst.CarUIConfig.GetName(item.Owner) + "</color>)";
        }
        else if (itemName.Contains("(") && itemName.Contains(")"))
        {
            itemName = itemName.Replace("(", "(<color=#00ff00>").Replace(")", "</color>)");
        }

        return itemName;
    }
}
