/*
 * Sets the title bar's minimum height once in Awake from the screen's height-to-width ratio. Lets
 * callers change which localized text the title shows, and removes the back button's listeners
 * when destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class PageTitleUI : MonoBehaviour
{
    //com.android.tools 問題 導致手機回上一頁的按鍵無法被偵測
    public Button BackBtn;

    [SerializeField]
    private LayoutElement _layoutElement_Root;
    [SerializeField]
    private VeldaNo.LocalizationText _title; //頁面標題
    //頁面標題高。在螢幕寬高小於此比例時 改用這個
    public float Height_Standard = 102;
    //頁面標題高。在螢幕寬高在此比例時 改用這個
    public float Height_WithTopBlank = 167;

    /// <summary>
    /// 寬高比。uiScaler.referenceResolution: 1440, 2560 標準寬高比例 1 比 1.77。隨分辨率不同 必須做補強
    /// </summary>
    private const int _standardRatio = 17; 

    private void Awake()
    {
        Check();
    }

    
    private void OnDestroy()
    {
        // Removes every listener that other code added to the button while the reference still
        // exists, before the fields are cleared below.
        if (BackBtn != null){ BackBtn.onClick.RemoveAllListeners(); }

        _layoutElement_Root = null;
        _title = null;
        BackBtn = null;
    }

    public void SetTitleText(VeldaNo.UIConfigType type, string id)
    {
        // Both Type and ID are assigned before Refresh, so Refresh sees the new pair rather than a
        // mix of old and new values.
        _title.Type = type;
        _title.ID = id;
        _title.Refresh();
    }

    private void Check()
    {
        // Height over width times ten, truncated. A 1440x2560 screen gives 17 (17.77 truncated),
        // which is not above 17, so it gets Height_Standard. A 1080x2400 screen gives 22 and gets
        // Height_WithTopBlank.
        int ratio = (int)((float)Screen.height / (float)Screen.width * 10f);
        _layoutElement_Root.minHeight = ratio > _standardRatio ? Height_WithTopBlank : Height_Standard;
    }
}
