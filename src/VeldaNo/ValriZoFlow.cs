/*
 * Drives the app's startup as a hierarchical state machine that runs from setup through config
 * download, version check, asset bundle update and asset loading to the login menu and lobby, and
 * can loop back through a reset. Start registers every nested state and enters Init; each state's
 * Enter does its work and calls GoTo on the next one, often from an async callback. The singleton
 * holds the download helpers that the UpdateBundle state hands off to, along with WaitingID and
 * flags read from PlayerPrefs. These decide whether the lobby bundles or all bundles are checked
 * and downloaded.
 */
using AssetBundles.Manager;
using Ark;
using static Ark.LandeTo;
using ValriZo;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.Android;

///////////////////////////////////////////////////// Controller /////////////////////////////////////////////////////
namespace VeldaNo
{
    /// <summary>
    /// 遊戲流程
    /// </summary>
    public class ValriZoFlow : HFSM
    {
        #region 單例

        /// <summary>
        /// Snapshot of IsStoreBundleCheck taken by SetStoreBundleExist when LoginMenu is entered,
        /// so later reads through IsStoreBundleExist see the value as of that login, not the live
        /// PlayerPrefs state.
        /// </summary>
        bool _isStoreBundleExistForInLobby = false;

        /// <summary>
        /// Set once LoadAsset has added the UI audio clips, so later passes through LoadAsset skip
        /// loading them again.
        /// </summary>
        public bool isSoundLoaded { get; set; }
        /// <summary>
        /// 遊戲流程實體本體
        /// </summary>
        static ValriZoFlow inst = null;


        /// <summary>
        /// 取得遊戲流程指標
        /// </summary>
        public static ValriZoFlow Inst
        {
            get
            {
                // A missing instance is only logged; null is still returned, so callers before
                // Awake get null.
                if (inst == null)
                    Debug.LogError("該物件尚未準備好");

                return inst;
            }
        }
        #endregion

        /// <summary>
        /// 防止重複關閉並開啟debug按鈕
        /// </summary>
        private static bool isDebugInited = false;

        /// <summary>
        /// Id of the waiting UI currently shown by the download helpers; -1 means none is shown,
        /// and each hide resets it to -1 so the same id is not hidden twice.
        /// </summary>
        [HideInInspector]
        public int WaitingID = -1;

        private void Awake()
        {
            // Destroy(this) removes only this component, keeping the first instance as the
            // singleton.
            if (inst != null && inst != this)
            {
                Destroy(this);
                return;
            }

            inst = this;
        }

        // Start is called before the first frame update
        void Start()
        {
            // The coroutine helper is set up before the states are registered and the start state
            // is entered.
            Coroutiner.Init();
            RegisterAllStates();
            SetStartState<Init>();
        }

        protected override void RegisterStates()
        {
            Register<Init>();
            Register<SetLanguage>();
            Register<DebugModeSetting>();
            Register<DownloadConfig>();
            Register<CheckVersion>();
            Register<UpdateBundle>();
            Register<LoadAsset>();
            Register<LoginMenu>();
            Register<Lobby>();
            Register<WaitReset>();
            Register<Reset>();


        }

        /// <summary>
        /// 是否中獎前下載中獎AB包
        /// </summary>
        public void SetStoreBundleKey()
        {
            // Only the key's presence matters: IsStoreBundleCheck tests HasKey, so the stored 0 is
            // never read. Save writes the key to disk right away.
            PlayerPrefs.SetInt("TriggeredStoreABDownload", 0);
            PlayerPrefs.Save();
        }

        public bool IsStoreBundleCheck()
        {
            if (PlayerPrefs.HasKey("TriggeredStoreABDownload"))
            {
                return true;
            }
            else
            {
                return false;
            }


        }

        //引入一個新的變數來存儲結果 進大廳偵測
        public void SetStoreBundleExist()
        {
            _isStoreBundleExistForInLobby = IsStoreBundleCheck();
        }
        //返回_isStoreBundleExistForInLobby的值
        public bool IsStoreBundleExist()
        {
            return _isStoreBundleExistForInLobby;
        }


        /// <summary>
        /// Writing this key makes IsFirstTimeDownload return false from then on, because that check
        /// also tests only for the key.
        /// </summary>
        public void SetFirstTimeDownload()
        {
            PlayerPrefs.SetInt("TriggeredFirstTimeDownload", 0);
            PlayerPrefs.Save();
        }

        public bool IsFirstTimeDownload()
        {
            return !PlayerPrefs.HasKey("TriggeredFirstTimeDownload");
        }

        /// <summary>
        /// Flow: show the loading and waiting UI, then fetch the manifest. In the callback a false
        /// flag is the path that continues. A first-time download shows the lobby download message.
        /// Otherwise HasNewAB is checked for the All group if the store key exists, or for the
        /// Lobby group if not: new bundles show the new version message, and none go straight to
        /// DownloadAB. A true flag shows the retry message, which calls this method again.
        /// </summary>
        public void DownloadManifest()
        {
                LoadingUIHandler.Inst.Show(LoadingUIHandler.LoadingType.LobbyConfig);
                WaitingID = WaitingUIHandler.Inst.Show("[download retry]", 0);
                AssetBundleManager.One.StartDownloadManifest((bool success1) =>
                {
                    // The waiting UI is hidden before branching, so every outcome leaves WaitingID
                    // at -1.
                    if (WaitingID >= 0)
                    {
                        WaitingUIHandler.Inst.Hide(WaitingID);
                        WaitingID = -1;
                    }
                    if (!success1)
                    {
                        if (IsFirstTimeDownload() == true)
                        {
                            Debug.Log("[DownloadAB] Donwload Lobby Msg.");
                            LoadingUIHandler.Inst.ShowLobbyDownloadMsg();
                        }
                        else
                        {
                            bool isNeedToDownloadAB = false;
                            if (IsStoreBundleCheck())
                            {//判斷是否偵測有過存取訪問文件
                                isNeedToDownloadAB = AssetBundleManager.One.HasNewAB((int)AssetbundleGroup.All);
                            }
                            else
                            {//沒有進入過商城
                                isNeedToDownloadAB = AssetBundleManager.One.HasNewAB((int)AssetbundleGroup.Lobby);
                            }

                            if (isNeedToDownloadAB == true)
                            {
                                Debug.Log("[DownloadAB] Donwload New version Msg.");
                                LoadingUIHandler.Inst.ShowNewVersionMsg();
                            }
                            else
                            {
                                DownloadAB();
                            }
                        }
                    }
                    else
                    {
                        LoadingUIHandler.Inst.ShowErrorRetryMsg(DownloadManifest);
                    }
                });
        }

        /// <summary>
        /// Same group rule as DownloadManifest: Lobby when the store key is absent, All when it
        /// exists. The initial All value is always overwritten.
        /// </summary>
        public void DownloadAB()
        {
            AssetbundleGroup assetbundleGroup = AssetbundleGroup.All;

            WaitingID = WaitingUIHandler.Inst.Show("[download retry]", 0);
            if (!inst.IsStoreBundleCheck())
            {
                assetbundleGroup = AssetbundleGroup.Lobby;
            }else
            {
                assetbundleGroup = AssetbundleGroup.All;
            }
            AssetBundleManager.One.StartDownloadMultiAB((int)assetbundleGroup, (bool success2) =>
            {
                // A false flag hides the waiting UI and loading bar and moves to LoadAsset; a true
                // flag shows the retry message, which runs DownloadAB again.
                if (!success2)
                {
                    if (WaitingID >= 0)
                    {
                        WaitingUIHandler.Inst.Hide(WaitingID);
                        WaitingID = -1;
                    }


                    LoadingUIHandler.Inst.Hide();//下load進度條
                    GoTo<LoadAsset>();
                }
                else
                {
                    if (WaitingID >= 0)
                    {
                        WaitingUIHandler.Inst.Hide(WaitingID);
                        WaitingID = -1;
                    }
                    LoadingUIHandler.Inst.ShowErrorRetryMsg(DownloadAB);
                }
            }, (float progress) =>
            {
                // The waiting UI is dropped on the first progress above zero, since the progress
                // bar takes over from it; later calls find WaitingID at -1 and skip this.
                if (progress > 0 && WaitingID >= 0)
                {
                    WaitingUIHandler.Inst.Hide(WaitingID);
                    WaitingID = -1;
                }

                // Progress comes as a 0 to 1 fraction and is scaled to a percentage, e.g. 0.42
                // becomes 42.
                LoadingUIHandler.Inst.UpdateProgressBar((progress * 100));
            },
            (int progess, int total) =>
            {
                LoadingUIHandler.Inst.UpdateTotalProgress(progess, total);
            }
            );
        }

        /// <summary>
        /// Gathers the IBaseMultiLangUI components from every loaded scene, then refreshes each
        /// with the current language index. Passing true to GetComponentsInChildren also takes
        /// inactive objects, so hidden panels show the new language when they open.
        /// </summary>
        public void RefreshAllUI()
        {// 取所有UI後呼叫其中所有IBaseMultiLangUI.RefreshUI函式

            List<IBaseMultiLangUI> multiLangUIs = new List<IBaseMultiLangUI>();
            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                Scene scene = SceneManager.GetSceneAt(i);
                // Scenes still loading are skipped, since their root objects cannot be read yet.
                if (scene.isLoaded)
                {
                    var rootGameObjects = scene.GetRootGameObjects();
                    foreach (var go in rootGameObjects)
                    {
                        // handle root game objects
                        multiLangUIs.AddRange(go.GetComponentsInChildren<IBaseMultiLangUI>(true));
                    }
                }
            }

            foreach(var ui in multiLangUIs)
            {
                ui.RefreshUI(LocalizationManager.Inst.CurrentLangIndex);
            }


        }

        #region AssetBundle下載章節
        /// <summary>
        /// Cast to int when passed to AssetBundleManager, which takes the group as a number.
        /// </summary>
        public enum AssetbundleGroup
        {
            Vehicle = 0,
            Lobby = 1,
            All = 2
        }

        #endregion

        #region state
        /// <summary>
        /// First state, and the one Reset returns to. It requests the camera permission, preloads
        /// the UIs, registers the waiting UI timeout and switches to the login background before
        /// moving on.
        /// </summary>
        public class Init : HFSMState
        {
            public override void RegisterTransit()
            {
                Transition<SetLanguage>();
            }

            public override void Enter()
            {
                Permission.RequestUserPermission("android.permission.CAMERA");
                ArkUIMgr.Inst.PreloadUIs();
                GameManager.Inst.RegisterWaitingUITimeout();

                GameManager.Inst.Background.SetActive(false);
                GameManager.Inst.Background_Login.SetActive(true);
                GoTo<SetLanguage>();
            }

        }

        /// <summary>
        /// Sets the language from the device, syncs GameManager's copy of it and refreshes every UI
        /// before downloading the config.
        /// </summary>
        public class SetLanguage : HFSMState
        {
            public override void RegisterTransit()
            {
                Transition<DownloadConfig>();
                Transition<DebugModeSetting>();
                Transition<Reset>();
            }

            public override void Enter()
            {
                LocalizationManager.Inst.SetLangByLoadDeviceLang();
                // update GameManager.Inst.CurLanguage, since if language was force set to TW, GameManager.Inst.CurLanguage was wrong
                GameManager.Inst.CurLanguage = (Language)Enum.Parse(typeof(Language), LocalizationManager.Inst.CurrentLang);
                ValriZoFlow.Inst.RefreshAllUI();

                GoTo<DownloadConfig>();
            }
        }
        /// <summary>
        /// Opens the debug network panel. Its confirm callback copies the chosen config URL into
        /// the first entry of LobbyConfigURLAry and sets the version, then moves to DownloadConfig
        /// and opens the options panel.
        /// </summary>
        public class DebugModeSetting : HFSMState
        {
            public override void RegisterTransit()
            {
                Transition<DownloadConfig>();
                Transition<UpdateBundle>();
                Transition<Reset>();
            }

            public override void Enter()
            {
                GameManager.Inst.DebugUI.Network.Init();
                GameManager.Inst.DebugUI.SwitchNetworkPanel(true, () =>
                {
                    GameManager.Inst.LocalConfig.LobbyConfigURLAry[0] = GameManager.Inst.DebugUI.Network.CurConfigURL;
                    GameManager.Inst.LocalConfig.Version = GameManager.Inst.DebugUI.Network.CurVersion;

                    Debug_Network network = GameManager.Inst.DebugUI.Network;

                    GoTo<DownloadConfig>();

                    GameManager.Inst.DebugUI.SwitchSetOptionPanel(true);
                });
            }
        }
        /// <summary>
        /// Downloads the lobby config, and on success sets up the NG word list and moves to
        /// CheckVersion. On failure a confirm popup re-enters this same state to retry, which is
        /// why DownloadConfig is listed as its own transition.
        /// </summary>
        public class DownloadConfig : HFSMState
        {
            private int waitingId;

            public override void RegisterTransit()
            {
                Transition<CheckVersion>();
                Transition<DownloadConfig>();
                Transition<Reset>();
            }

            public override void Enter()
            {
                // Reset locks the popup handler, so it is unlocked here before a failure popup may
                // be needed.
                PopMsgUIHandler.Inst.SwitchLocker(false);

                ArkUIMgr.Inst.Show(UI.Loading);
                waitingId = WaitingUIHandler.Inst.Show("下載LobbyConfig", GameManager.Inst.LocalConfig.GetConfigWaitingUIDuration);

                GameManager.Inst.DownloadLobbyConfig((bool success) =>
                {
                    if (success)
                    {
                        Debug.LogFormat("取得Lobby Config成功");

                        NGWord.NGWordUpdateInit();

                        // 下一步
                        GoTo<CheckVersion>();
                    }
                    else
                    {
                        PopMsgUIHandler.Inst.Show(PopMsgUIHandler.PopType.ConfirmMsg, UIConfigMgr.Inst.LocalMsgConfig.GetText(((int)MsgCode.DownloadConfigFail).ToString()),
                            () =>
                        {
                            Debug.LogError("取得Lobby Config失敗");

                            //retry
                            GoTo<DownloadConfig>();
                        });
                    }

                    // The waiting UI is hidden on both branches, after the next state or the popup
                    // has been requested.
                    WaitingUIHandler.Inst.Hide(waitingId);
                });
            }
        }
        /// <summary>
        /// Needs the config from DownloadConfig, since both the server URL and the force update
        /// check read it.
        /// </summary>
        public class CheckVersion : HFSMState
        {
            public override void RegisterTransit()
            {
                Transition<UpdateBundle>();
                Transition<CheckVersion>();
                Transition<Reset>();
            }

            public override void Enter()
            {
                LobbyClient.Inst.Init(GameManager.Inst.LobbyConfig.ServerURL);
                
                if (GameManager.Inst.IsNeedForceUpdate())
                {
                    PopMsgUIHandler.Inst.Show(PopMsgUIHandler.PopType.ConfirmMsg, UIConfigMgr.Inst.LocalMsgConfig.GetText(((int)MsgCode.ForceGameUpdate).ToString()),
                        () =>
                        {//重試 再次進會再次偵測版號
                            GameManager.Inst.OpenDownloadAppUrl();
                            GoTo<CheckVersion>();
                        });
                }
                else
                {
                    GoTo<UpdateBundle>();
                }
            }
        }
        public class UpdateBundle : HFSMState
        {
            public override void RegisterTransit()
            {
                Transition<LoadAsset>();
                Transition<Reset>();
            }

            public override void Enter()
            {
                // The base URL must be set before the manager is initialized and the manifest is
                // requested, because both download from it.
                AssetBundleManager.One.BaseDownloadingURL = GameManager.Inst.GetAssetBundleUrl();
                AssetBundleManager.One.InitializeAsync(false);
                ValriZoFlow.Inst.DownloadManifest();
            }

            /// <summary>
            /// On leaving, the UI config's init state is reset so that its data is set up again
            /// from the freshly downloaded bundles.
            /// </summary>
            public override void Exit()
            {
                UIConfigMgr.Inst.ResetDataInitState();
            }
        }
        public class LoadAsset : HFSMState
        {
            public override void RegisterTransit()
            {
                Transition<LoginMenu>();
                Transition<Reset>();
            }
            public override void Enter()
            {
                UIConfigMgr.Inst.UIConfig.Init();

                if (ValriZoFlow.Inst.isSoundLoaded == false)
                {
                    // Loads the UI sound container from the Audio category by name with the asset
                    // extension; the as cast yields null if the loaded object has another type.
                    AudioClipsContainer UIAudio = AssetLoader.Load<UnityEngine.Object>(ResCategory.Audio.ToString(), "UISoundAudioClipsContainer", "." + ResType.asset) as AudioClipsContainer;
                    AudioDataBase.Inst.AddClip(UIAudio);
                    ValriZoFlow.Inst.isSoundLoaded = true;
                }
                GoTo<LoginMenu>();
            }
        }
        public class LoginMenu : HFSMState
        {
            public override void RegisterTransit()
            {
                Transition<Lobby>();
                Transition<Reset>();
            }

            public override void Enter()
            {//斷網重連時偵測那回是否有要中獎前先下載中獎AB包 加入偵測機制
                // Re-reads the store bundle key on each login, including after a reconnect, so the
                // lobby sees whether the store bundles were marked for download.
                ValriZoFlow.inst.SetStoreBundleExist();
                ArkUIMgr.Inst.Show(UI.LoginMenu);
            }
        }
        public class Lobby : HFSMState
        {

            private int waitingID;
            public override void RegisterTransit()
            {
                Transition<WaitReset>();
            }

            public override void Enter()
            {
                AppCarMgr.Inst.Init();
                

                // Pay data, the lobby UI and the language refresh wait 0.5 seconds after entry,
                // while AppCarMgr setup and the IsInLobby flag happen at once.
                delayGetPayData(0.5f).StartAsync();

                GameManager.Inst.IsInLobby = true;
    
                BackendLog.ReSendConsumeFailLog();

            }

            IEnumerator delayGetPayData(float sec)
            {
                yield return new WaitForSeconds(sec);
                IAPMgr.Inst.GetPayData();
                ArkUIMgr.Inst.Show(UI.Lobby);
                ValriZoFlow.Inst.RefreshAllUI();
            }

            /// <summary>
            /// Hides all UI and clears IsInLobby, undoing what Enter set.
            /// </summary>
            public override void Exit()
            {
                ArkUIMgr.Inst.HideAll();
                GameManager.Inst.IsInLobby = false;
            }
        }

        public class WaitReset : HFSMState
        {
            public override void RegisterTransit()
            {
                Transition<Reset>();
            }

            /// <summary>
            /// Polls every update and moves to Reset only once no request is still being processed,
            /// so none is cut off by the logout.
            /// </summary>
            public override void Execute()
            {
                if (RequestMonitor.Inst.IsHaveRequestProcessing() == false)
                {
                    GoTo<Reset>();
                }
            }
        }
        public class Reset : HFSMState
        {
            private float _interval;
            public override void Enter()
            {
                // Tears down the session: it unloads the bundles while keeping loaded assets
                // (false), logs out, marks the timers for refresh, hides and locks all popups and
                // waiting UI, clears the manifest, reloads MainScene and resets the data.
                MonoSingleton<AssetBundleManager>.One.UnloadAll(false);
                LobbyClient.Inst.Logout();
                DataTimerMgr.Inst.SetAllTimerShouldRefresh();


                ArkUIMgr.Inst.HideAll();
                GameManager.Inst.UnRegisterWaitingUITimeout();
                WaitingUIHandler.Inst.HideAll();
                PopMsgUIHandler.Inst.SwitchLocker(true);
                PopMsgUIHandler.Inst.ForceHideAll();

                MonoSingleton<AssetBundleManager>.One.AssetBundleManifestObject = null;
                SceneManager.LoadScene("MainScene");
                DataMgr.Inst.Reset();
            }

            public override void Execute()
            {
                base.Execute();

                // Time.deltaTime is summed each update; after about 6 seconds the state returns to
                // Init.
                _interval += Time.deltaTime;

                if (_interval >= 6f)
                {
                    // Zeroed before leaving, so the next visit to Reset waits the full 6 seconds
                    // again.
                    _interval = 0f;
                    GoTo<Init>();
                }
            }
        }
        #endregion
    }
}
