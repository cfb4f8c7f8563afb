/*
 * Runs the gacha entry screen, which lists the available gacha machines as pooled buttons and
 * opens the chosen one. Window show and hide events toggle the lobby top bar and the background,
 * and showing the window calls CheckUIData. CheckUIData either draws from the gacha list cached in
 * DataMgr, or it sends a server request through GachaSystem when the data timer asks for a refresh
 * or nothing is cached. The response stores the list in DataMgr and calls CheckUIData again to
 * draw it. Entry clicks find their machine through the index written into each button's parent
 * name.
 */
using ValriZo;
using VeldaNo;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GachaEntryUIHandler : MonoBehaviour
{
    [SerializeField] WindowHandler _window;
    [SerializeField] LoadingUI _loadingUI;
    [SerializeField] GameObject _bgObj;
    [SerializeField] GamePool _gamePool;

    DataTimer _gachaDataTimer;
    GachaSystem _gachaSystem;
    GachaInfo[] _gachaInfos;

    void Start()
    {
        _window.OnShowBefore += OnShowBefore;
        _window.OnHideBefore += OnHideBefore;
        _window.OnAfterHide += OnAfterHide;

        // This timer's ShouldRefresh flag is shared state: expired machines set it, and a
        // successful response clears it.
        _gachaDataTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.Gacha);

        _gachaSystem = new GachaSystem();
        _gachaSystem.OnGetGashaonMachinesResponse += OnGetGashaonMachinesResponse;
    }

    void OnDestroy()
    {
        if (_window != null)
        {
            _window.OnShowBefore -= OnShowBefore;
            _window.OnHideBefore -= OnHideBefore;
            _window.OnAfterHide -= OnAfterHide;
            _window = null;
        }

        // Clears the callbacks registered on the GachaSystem, including the response handler added
        // in Start.
        _gachaSystem.ClearAllCallback();
        _gachaSystem = null;
    }

    public void OnClick_BackBtn()
    {
        ISingletonMono<ArkUIMgr>.Inst.BackPreUI(true);
    }

    public void OnClick_ShowInfo()
    {
        ISingletonMono<PopMsgUIHandler>.Inst.Show(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.GachaConfig, "rule_1"), ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.GachaConfig, "title_1"), TextAnchor.UpperLeft);
    }

    public void OnClick_EnterGacha()
    {
        // The clicked button's parent is a layout that CheckUIData named with a two digit index,
        // so a parent named 03 parses to 3 and selects the fourth machine.
        var idx = int.Parse(UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.transform.parent.name);
        var info = _gachaInfos[idx];

        // An expired machine is not opened. The list is flagged for refresh, and the dialog's
        // buttons call CheckUIData to reload it.
        if (info.IsOutOfExpire())
        {
            _gachaDataTimer.ShouldRefresh = true;
            ISingletonMono<PopMsgUIHandler>.Inst.Show(
                ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.GachaConfig, "dialog_1")
                , null, TextAnchor.MiddleCenter, null, null, BtnBGColor.Red, null, true, "app_check"
                , null, BtnBGColor.Green, null, true, "app_check", false, CheckUIData
            );
            return;
        }

        ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<GachaUIHandler>(UI.Gacha).SetGachaInfo(info);
        ISingletonMono<ArkUIMgr>.Inst.Show(UI.Gacha, UI.GachaEntry);
    }

    void OnShowBefore()
    {
        ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<LobbyUIHandler>(UI.Lobby).OpenTopBar(true, false);
        _bgObj.SetActive(true);
        CheckUIData();
    }

    void OnHideBefore()
    {
        ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<LobbyUIHandler>(UI.Lobby).OpenTopBar(false, false);
    }

    void OnAfterHide()
    {
        _bgObj.SetActive(false);
    }

    void CheckUIData()
    {
        // The loading UI is shown while the first request is pending, so returning here avoids
        // sending another request.
        if (_loadingUI.IsShow())
            return;

        // 重刷過期扭蛋
        if (_gachaInfos != null)
        {
            for (int i = 0; i < _gachaInfos.Length; i++)
            {
                if (_gachaInfos[i].IsOutOfExpire())
                {
                    _gachaDataTimer.ShouldRefresh = true;
                    break;
                }
            }
        }

        // 看是要用本來的還是更新
        var shouldRefresh = false;
        // Refresh when the timer is flagged or when DataMgr holds no list; otherwise reuse the
        // cached DataMgr list, which may be newer than the local copy.
        if (_gachaDataTimer.ShouldRefresh)
            shouldRefresh = true;
        else if (ISingleton<DataMgr>.Inst.GachaInfos != null)
            _gachaInfos = ISingleton<DataMgr>.Inst.GachaInfos;
        else
            shouldRefresh = true;

        if (shouldRefresh)
        {
            // The loading UI appears only when nothing is cached. With a cached list, the old
            // entries stay spawned while the request runs, because the method returns before
            // despawning.
            if (ISingleton<DataMgr>.Inst.GachaInfos == null)
                _loadingUI.Show(0);

            _gachaSystem.SendGetGashaonMachines();
            return;
        }

        // 刷新顯示
        _gamePool.DespawnAll();

        if (_gachaInfos != null)
        {
            for (int i = 0; i < _gachaInfos.Length; i++)
            {
                // Every entry is respawned under the prefab's parent and named by its index for
                // OnClick_EnterGacha.
                var layout = _gamePool.Spawn(_gamePool.Prefab.transform.parent);
                layout.name = i.ToString("00");
                layout.GetComponent<Image>().sprite = _gachaInfos[i].GetEntryPic();
                layout.GetComponentInChildren<Text>().text = _gachaInfos[i].GetLeftTimeStr();
            }
        }
    }

    void OnGetGashaonMachinesResponse(bool isSuccess, GachaInfo[] gachaInfos)
    {
        _loadingUI.Hide();

        if (isSuccess)
        {
            _gachaDataTimer.ShouldRefresh = false;
            ISingleton<DataMgr>.Inst.GachaInfos = gachaInfos;
            _gachaInfos = gachaInfos;
            // With ShouldRefresh cleared and the cache filled, this call takes the draw path
            // instead of requesting again.
            CheckUIData();
        }
        else
        {
            // The error popup appears only while the window is showing, and its buttons retry
            // through CheckUIData.
            if (_window.IsShowing)
            {
                ISingletonMono<PopMsgUIHandler>.Inst.Show(
                    ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(1.ToString())
                    , null, TextAnchor.MiddleCenter, null, null, BtnBGColor.Red, null, true, "app_check"
                    , null, BtnBGColor.Green, null, true, "app_check", false, CheckUIData
                );
            }
        }
    }
}
