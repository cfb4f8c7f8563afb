/*
 * Runs the arcade QR login panel, which switches between scanning a QR code with the decode
 * controller and showing a server-issued QR code built by the encode controller. A scan that
 * matches TeamInfo.TeamIDRegex is handled as a team ID, either joining the team from the lobby or
 * entering the lobby first. Any other scan is sent to LoginSystem as a login request, and the
 * response opens a popup. Window show and hide events reset the layout, start the scanner after
 * showing and stop it before hiding. Popups and the StartQRDecode event restart scanning through
 * ResetQREncode, and isEncodingQRCode stops a second QR request while one is pending.
 */
using ValriZo;
using UnityEngine;
using UnityEngine.UI;

namespace VeldaNo
{
    public class ArcadeLoginUIHandler : MonoBehaviour, IEventListener
    {
        [SerializeField]
        private WindowHandler window;

        [SerializeField]
        private Canvas canvas;

        [SerializeField]
        private RectTransform panelRectTrans;

        [SerializeField]
        private PageTitleUI pageTitleUI;

        [SerializeField]
        private QRCodeDecodeController qRDecode;

        [SerializeField]
        private QRCodeEncodeController qREncode;

        [SerializeField]
        private RawImage displayQRCodeImg;

        [SerializeField]
        private SoundPlayer loginSound;

        /// <summary>
        /// Created in Awake; OnDestroy clears its callbacks.
        /// </summary>
        private LoginSystem loginSystem;
        private bool isDecodingQRCode;
        /// <summary>
        /// True from the QR request until the texture arrives or encoding fails. ShowQRCode sends
        /// no new request while it is set.
        /// </summary>
        private bool isEncodingQRCode;

        /// <summary>
        /// The button actions are kept in fields so that OnDestroy can pass the same delegate
        /// instance to RemoveListener. A new lambda there would not match.
        /// </summary>
        private UnityEngine.Events.UnityAction onShowQRCode;
        private UnityEngine.Events.UnityAction onShowScanner;
        private UnityEngine.Events.UnityAction onClose;

        //解決預設座標偏移問題，撿到寶維持預設值。
        private Vector3 _panelRectTrans_LocalPosition;
        private Vector2 _panelRectTrans_AnchoredPosition;
        private Vector2 _panelRectTrans_SizeDelta;

        private void Awake()
        {
            loginSystem = new LoginSystem();

            // Captured before any show event changes the panel, so onShowBefore can restore the
            // layout when the panel is shown in the lobby.
            _panelRectTrans_LocalPosition = panelRectTrans.localPosition;
            _panelRectTrans_AnchoredPosition = panelRectTrans.anchoredPosition;
            _panelRectTrans_SizeDelta = panelRectTrans.sizeDelta;

        }

        private void Start()
        {
            init();

            // Subscribed here and removed in OnDestroy, so each += has a matching -=.
            window.OnShowBefore += onShowBefore;
            window.OnAfterShow += onAfterShow;
            window.OnHideBefore += onBeforeHide;
        }

        private void OnDestroy()
        {
            window.OnShowBefore -= onShowBefore;
            window.OnAfterShow -= onAfterShow;
            window.OnHideBefore -= onBeforeHide;

            loginSystem.ClearAllCallback();
            loginSystem = null;

            if (pageTitleUI != null)
                pageTitleUI.BackBtn.onClick.RemoveListener(onClose);
        }

        public void ShowScanner()
        {
            qREncode.gameObject.SetActive(false);
            // Hides the QR display, shows the decoder and restarts it through ResetQREncode.
            qRDecode.gameObject.SetActive(true);
            ResetQREncode();
        }

        public void ShowQRCode()
        {
            // Stops the decoder before hiding it, so it does not keep scanning while the QR code
            // is shown.
            qRDecode.StopWork();

            qRDecode.gameObject.SetActive(false);
            qREncode.gameObject.SetActive(true);

            if(!isEncodingQRCode)
            {
                isEncodingQRCode = true;

                displayQRCodeImg.texture = null;

                // Subscribes before sending so the response is caught. onGetQRCodeResponse removes
                // itself, so each request gets one callback.
                loginSystem.OnGetQRCodeResponse += onGetQRCodeResponse;
                loginSystem.SendGetQRCode();
            }
        }

        private void init()
        {
            qRDecode.onQRScanFinished += onQRScanFinished;
            qREncode.onQREncodeFinished += onQREncodeFinished;

            onShowQRCode = () => { ShowQRCode(); };
            onShowScanner = () => { ShowScanner(); };
            onClose = () => { ISingletonMono<ArkUIMgr>.Inst.Hide(UI.ArcadeLogin); };

            pageTitleUI.BackBtn.onClick.AddListener(onClose);

            // The decode colour threshold comes from the lobby config on GameManager.
            qRDecode.SetColorThreshold(ISingletonMonoDynamic<GameManager>.Inst.LobbyConfig.QRCodeDecodeColorThreshold);

        }

        private void onShowBefore()
        {

            // In the lobby the captured layout is restored and the back button is hidden.
            // Elsewhere the canvas draws one sorting order above the login menu's canvas, the
            // panel is zeroed and the back button is shown. With sizeDelta at zero, the panel's
            // size equals the span of its anchors.
            if (ISingletonMonoDynamic<GameManager>.Inst.IsInLobby)
            {
                //修改Y倒置為畸變，為了解決登入流程有經過第一層後的Y倒置問題。
                //修改解決BG大小不依，為了解決當經過登入後背景圖出大小位置改變問題。
                panelRectTrans.localPosition = _panelRectTrans_LocalPosition;
                panelRectTrans.anchoredPosition = _panelRectTrans_AnchoredPosition;
                panelRectTrans.sizeDelta = _panelRectTrans_SizeDelta;
                pageTitleUI.BackBtn.gameObject.SetActive(false);
            }
            else
            {
                canvas.sortingOrder = ISingletonMono<ArkUIMgr>.Inst.GetUIEntity(UI.LoginMenu).GetComponentInChildren<Canvas>().sortingOrder + 1;

                panelRectTrans.localPosition = Vector3.zero;
                panelRectTrans.anchoredPosition = Vector2.zero;
                panelRectTrans.sizeDelta = Vector2.zero;
                pageTitleUI.BackBtn.gameObject.SetActive(true);
            }
        }

        private void onAfterShow()
        {
            ShowScanner();

            // Cleared each time the panel is shown. onBeforeHide refreshes all data timers only
            // when this flag is set.
            isNeedUpdateData = false;
        }

        private void onBeforeHide()
        {
            if (isNeedUpdateData)
            {
                ISingletonMono<DataTimerMgr>.Inst.SetAllTimerShouldRefresh();
            }

            // Stops the decoder so it does not keep scanning once the panel is hidden.
            qRDecode.StopWork();
        }

        private void onGetQRCodeResponse(string qrCode, int limitSec)
        {
            loginSystem.OnGetQRCodeResponse -= onGetQRCodeResponse;

            // Encode returns 0 on success, and the listed negative codes map to the logged
            // messages. On success the texture arrives later through onQREncodeFinished, which
            // clears isEncodingQRCode.
            int ret = qREncode.Encode(qrCode);

            if(ret == 0)
            {
                Debug.Log("QR Encode successfully !");
            }
            else
            {
                if (ret == -13)
                {
                    Debug.LogError("Must contain 12 digits,the 13th digit is automatically added !");
                }
                else if (ret == -8)
                {
                    Debug.LogError("Must contain 7 digits,the 8th digit is automatically added !");
                }
                else if (ret == -128)
                {
                    Debug.LogError("Contents length should be between 1 and 80 characters !");
                }
                else if (ret == -1)
                {
                    Debug.LogError("Please select one code type !");
                }

                // Cleared on any failure, so the next ShowQRCode call sends a new request.
                isEncodingQRCode = false;
            }
        }

        private void onQRScanFinished(string result)
        {
            // Stops decoding first, so no further results arrive while this one is handled.
            qRDecode.StopWork();

            if (TeamInfo.TeamIDRegex.IsMatch(result))
            {
                if (ISingletonMonoDynamic<GameManager>.Inst.IsInLobby)
                {
                    // Joining from the lobby needs a loaded profile and an active account.
                    // Otherwise the stored team ID is cleared, and the popup's callback restarts
                    // scanning.
                    if (ISingleton<DataMgr>.Inst.PlayerProfile != null && ISingletonMonoDynamic<GameManager>.Inst.IsActiveAcc)
                    {
                        ISingleton<DataMgr>.Inst.TeamIDByQRCode = result;

                        LobbyUIHandler lobbyUI = ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<LobbyUIHandler>(UI.Lobby);
                        lobbyUI.GoToJoinTeamByQRCode();
                    }
                    else
                    {
                        ISingleton<DataMgr>.Inst.TeamIDByQRCode = null;

                        ISingletonMono<PopMsgUIHandler>.Inst.Show(
                          ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText("19"),
                          null,
                          TextAnchor.MiddleCenter,
                          null,
                          null,
                          BtnBGColor.Red,
                          null,
                          true,
                          "app_check",
                          null,
                          BtnBGColor.Green,
                          null,
                          true,
                          "app_check",
                          false,
                          ResetQREncode,
                          0f,
                          true);
                    }
                }
                else
                {
                    // Outside the lobby the team ID is stored, this panel is hidden and the login
                    // menu is asked to enter the lobby.
                    ISingleton<DataMgr>.Inst.TeamIDByQRCode = result;                    

                    ISingletonMono<ArkUIMgr>.Inst.Hide(UI.ArcadeLogin);
                    LoginUIHandler loginUI = ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<LoginUIHandler>(UI.LoginMenu);
                    loginUI.EnterLobby();
                }
            }
            else
            {
                // Any scan that is not a team ID is sent as a login request. The waiting UI id is
                // kept so that onQRCodeLoginResponse can hide it.
                loginSystem.OnGameLoginResponse += onQRCodeLoginResponse;
                loginSystem.SendGetLoginRequest(result);
                waitingId = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("發送掃碼結果", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);
            }
        }

        private void onQREncodeFinished(Texture2D tex)
        {
            //set size
            var width = tex.width;
            var height = tex.height;

            // Width is kept and height follows the texture's aspect. Example: a 400x200 texture
            // gives ration 2, so a 300x300 box becomes 300x150, while a square texture keeps the
            // box size.
            float ration = (float)width / (float)height;

            var size = displayQRCodeImg.GetComponent<RectTransform>().sizeDelta;

            displayQRCodeImg.GetComponent<RectTransform>().sizeDelta = new Vector2(size.x, size.y / ration);

            displayQRCodeImg.texture = tex;

            isEncodingQRCode = false;
        }

        private int waitingId;
        private bool isNeedUpdateData;

        private void onQRCodeLoginResponse(bool isSuccess, string mID, string pID, LoginSystem.WifiInfo wifi, string errorcode)
        {
            loginSystem.OnGameLoginResponse -= onQRCodeLoginResponse;
            // The profile timer is flagged for refresh whether or not the login succeeded.
            ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.PlayerProfile).ShouldRefresh = true;

            if (isSuccess)
            {
                loginSound.Play();

                // On success the confirm popup restarts the game through GameManager.ReStart.
                ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.ConfirmMsg,
                    ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText("9"),
                    () => { ISingletonMonoDynamic<GameManager>.Inst.ReStart(); });
            }
            else
            {
                // Error code 1010721 shows message 303, 1010708 shows 302, and any other failure
                // shows 10. Each popup's confirm button calls ResetQREncode to resume scanning.
                if (errorcode == "1010721")
                {
                    PopMsgUIHandler popMsgHandler = ISingletonMono<PopMsgUIHandler>.Inst;
                    string tempText = ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.LocalMsg, "303");
                    string confirm = ISingleton<UIConfigMgr>.Inst.GetText_Confirm;
                    popMsgHandler.Show(tempText, null,
                                            TextAnchor.MiddleCenter,
                                            null,
                                            null,
                                            BtnBGColor.Red,
                                            null,
                                            true,
                                            "app_check",
                                            confirm,
                                            BtnBGColor.Green,
                                            ResetQREncode,
                                            true,
                                            "app_check",
                                            false,
                                            null,
                                            0f,
                                            false);
                }
                else if (errorcode == "1010708")
                {
                    PopMsgUIHandler popMsgHandler = ISingletonMono<PopMsgUIHandler>.Inst;
                    string tempText = ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.LocalMsg, "302");
                    string confirm = ISingleton<UIConfigMgr>.Inst.GetText_Confirm;
                    popMsgHandler.Show(tempText, null,
                                            TextAnchor.MiddleCenter,
                                            null,
                                            null,
                                            BtnBGColor.Red,
                                            null,
                                            true,
                                            "app_check",
                                            confirm,
                                            BtnBGColor.Green,
                                            ResetQREncode,
                                            true,
                                            "app_check",
                                            false,
                                            null,
                                            0f,
                                            false);
                }
                else
                {
                    PopMsgUIHandler popMsgHandler = ISingletonMono<PopMsgUIHandler>.Inst;
                    string tempText = ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.LocalMsg, "10");
                    string confirm = ISingleton<UIConfigMgr>.Inst.GetText_Confirm;
                    popMsgHandler.Show(tempText, null,
                                            TextAnchor.MiddleCenter,
                                            null,
                                            null,
                                            BtnBGColor.Red,
                                            null,
                                            true,
                                            "app_check",
                                            confirm,
                                            BtnBGColor.Green,
                                            ResetQREncode,
                                            true,
                                            "app_check",
                                            false,
                                            null,
                                            0f,
                                            false);
                }
            }

            // Hides the waiting UI opened in onQRScanFinished on every path.
            ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(waitingId);
        }

        public void OnEnable()
        {
            // Listens for StartQRDecode only while enabled; OnDisable unregisters it.
            EventMgr.Get(this, "StartQRDecode");
        }

        public void OnDisable()
        {
            EventMgr.DontGet(this, "StartQRDecode");
        }

        public bool HandleEvent(IEvent evt)
        {
            string _evtName = evt.GetName();

            if (_evtName == "StartQRDecode")
            {
                ResetQREncode();
            }
            // Returns true for every event, including names it does not act on.
            return true;
        }

        //方便其他Handler錯誤後重啟用
        private void ResetQREncode()
        {
            // Resets the decoder and then starts it again. ShowScanner, the popups and the
            // StartQRDecode event all use this.
            qRDecode.Reset();
            qRDecode.StartWork();
        }
    }
}
