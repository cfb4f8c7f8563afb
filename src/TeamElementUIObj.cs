/*
 * Shows one logo element tile with its sprite, a loading spinner while the sprite is missing, a
 * lock overlay and a one-time newly unlocked badge. The badge is tracked in PlayerPrefs under the
 * element's Name: 0 means not yet seen, and OnSelect writes 1 after forwarding the click to the
 * handler. UpdateInfo redraws from the stored elementInfo, so callers change that object and then
 * call it.
 */
using ValriZo;
using VeldaNo;
using UnityEngine;
using UnityEngine.UI;

public class TeamElementUIObj : MonoBehaviour
{
    [SerializeField] private Image image;
    [SerializeField] private Image Mask;
    [SerializeField] private GameObject loadingObj;
    [SerializeField] private GameObject lockObj;
    [SerializeField] private GameObject UnlockObj;

    private TeamLogoUIHandler teamLogoUIHandler;

    public ElementDataInfo elementInfo;

    public void Setup(TeamLogoUIHandler _teamLogoUIHandler, ElementDataInfo _elementInfo)
    {
        teamLogoUIHandler = _teamLogoUIHandler;
        elementInfo = _elementInfo;

        SetImg(_elementInfo.Img);
        SetLockState();
    }

    public void UpdateInfo()
    {
        SetImg(elementInfo.Img);
        SetLockState();
    }

    public void SetLockState()
    {
        lockObj.SetActive(elementInfo.IsLock);

        // The badge needs an element that is not locked and a configured unlock level that the
        // team has reached.
        if (elementInfo.IsLock == false && GetIsUnLock() == true)
        {
            if (PlayerPrefs.GetInt(elementInfo.Name, 0) == 0)
            {
                UnlockObj.SetActive(true);
            }
        }
    }

    public void SetImg(Sprite sprite)
    {
        if (sprite == null)
        {
            image.enabled = false;
            Mask.enabled = false;
            // With no sprite, the spinner shows only while loading is in progress and not yet
            // finished.
            if (elementInfo.IsOk == true)
            {
                loadingObj.SetActive(false);
            }
            else if(elementInfo.IsLoading == true && elementInfo.IsOk == false)
            {
                loadingObj.SetActive(true);
            }
            else
            {
                loadingObj.SetActive(false);
            }
        }
        else
        {
            loadingObj.SetActive(false);
            image.enabled = true;
            image.sprite = sprite;
            Mask.enabled = true;
            Mask.sprite = sprite;
        }
    }

    public void OnSelect()
    {
        teamLogoUIHandler.OnBtnElementsSelect(gameObject, elementInfo);
        if (GetIsUnLock()  == true)
        {
            if (PlayerPrefs.GetInt(elementInfo.Name, 0) == 0)
            {
                PlayerPrefs.SetInt(elementInfo.Name, 1);
                UnlockObj.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Example: a configured level of 5 and a team level of 7 give true, while a configured value
    /// of -1 means no level is set and gives false.
    /// </summary>
    private bool GetIsUnLock()
    {
        bool b = false;

        int unLocklv = ISingleton<UIConfigMgr>.Inst.UIConfig.GetTeamLogoLockLv((VeldaNo.TeamLogoPart)elementInfo.Part, elementInfo.Index);
        if(unLocklv != -1)
        {
            if(ISingleton<DataMgr>.Inst.MyTeam.Level >= unLocklv)
            {
                b = true;
            }
        }

        return b;
    }
}
