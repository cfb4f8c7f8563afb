/*
 * Singleton loading screen for the startup flow. Show picks which parts appear for each
 * LoadingType, and the AssetBundle mode adds a progress bar, a percentage text and a count tip.
 * The Show*Msg methods open PopMsgUIHandler popups whose confirm actions start the asset bundle
 * download and switch this screen to AssetBundle mode, or restart the game. resetUI hides every
 * optional element and runs on init, on each Show and on Hide, so each mode shows only the parts
 * it turns on.
 */
using ValriZo;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace VeldaNo
{
    public class LoadingUIHandler : ISingletonMono<LoadingUIHandler>
    {
        [SerializeField]
        private WindowHandler window;
        
        [SerializeField]
        private Button reConnectBtn;
        
        [SerializeField]
        private GameObject downloadABTip;
        
        [SerializeField]
        private Slider progressBar;
        
        [SerializeField]
        private Text progressText;
        
        [SerializeField]
        private Text tipText;
        
        private int _totalProgressCount = 0;

        public int TotalProgressCount
        {
            get => _totalProgressCount;
            set => _totalProgressCount = value;
        }

        
        public enum LoadingType
        {
            LobbyConfig = 0,
            AssetBundle = 1,
        }
        
        
        private UnityAction reConnectAction;
        
        
        
        
        
        /// <summary>
        /// Starts with every optional element hidden.
        /// </summary>
        protected override void init()
        {
            resetUI();
        }
        
        
        public void Show(LoadingType type)
        {
            resetUI();

            switch (type)
            {
                // Lobby config loading shows only the window, since resetUI has already hidden the
                // rest.
                case LoadingType.LobbyConfig:
                    
                    break;
                case LoadingType.AssetBundle:
                    // Resets the bar so a value from an earlier download is not shown.
                    progressBar.value = 0;
                    progressBar.gameObject.SetActive(true);
                    downloadABTip.SetActive(true);
                    progressText.gameObject.SetActive(true);
                    tipText.gameObject.SetActive(true);
                    break;
            }
            
            window.Show();
        }

        public void ShowErrorRetryMsg(UnityAction onConfirm = null)
        {
            // Shows the text for key "101" with only a confirm button; the confirm action runs
            // onConfirm when one is given.
            PopMsgUIHandler.Inst.Show(UIConfigMgr.Inst.LocalMsgConfig.GetText("101"), null, TextAnchor.MiddleCenter, null, null,
                BtnBGColor.Red, null, true, "app_check", UIConfigMgr.Inst.GetText_Confirm, BtnBGColor.Green, () =>
                {
                    onConfirm?.Invoke();
                });
        }
        
        public void ShowLobbyDownloadMsg()
        {
            PopMsgUIHandler.Inst.Show(UIConfigMgr.Inst.LocalMsgConfig.GetText("104"), null, TextAnchor.MiddleCenter, null, null,
                BtnBGColor.Red, null, true, "app_check", UIConfigMgr.Inst.GetText_Confirm, BtnBGColor.Green, () =>
                {
                    // The first-download flag is set before the download starts, and the screen
                    // then switches to the download view.
                    ValriZoFlow.Inst.SetFirstTimeDownload();
                    
                    ValriZoFlow.Inst.DownloadAB();
                    
                    Show(LoadingType.AssetBundle);
                });
        }

        public void ShowNewVersionMsg()
        {
            PopMsgUIHandler.Inst.Show(UIConfigMgr.Inst.LocalMsgConfig.GetText("105"), null, TextAnchor.MiddleCenter, null, null,
                BtnBGColor.Red, null, true, "app_check", UIConfigMgr.Inst.GetText_Confirm, BtnBGColor.Green, () =>
                {
                    ValriZoFlow.Inst.DownloadAB();
                    
                    Show(LoadingType.AssetBundle);
                });
        }

        public void ShowDownload3DMsg()
        {
            // Unlike the other popups, this one passes cancel text as well, so the player can
            // decline; confirming stores the bundle key and restarts the game manager.
            PopMsgUIHandler.Inst.Show(UIConfigMgr.Inst.BundleConfig.GetText("10"), null, TextAnchor.MiddleCenter, null,
                UIConfigMgr.Inst.GetText_Cancel, BtnBGColor.Red, null, true, "app_check", UIConfigMgr.Inst.GetText_Confirm, BtnBGColor.Green, () =>
                {
                    ValriZoFlow.Inst.SetStoreBundleKey();
                    
                    ISingletonMonoDynamic<GameManager>.Inst.ReStart();
                });
        }
        
        public void Hide()
        {
            resetUI();
            
            window.Hide(true);
        }

        public void UpdateProgressBar(float progress)
        {
            // Scales progress by 1.15, truncates it and clamps it to 0..100. For example, 50
            // becomes 57.5 and then 57, while 87 gives 100.05, which clamps to 100, so any input
            // of about 86.96 or more shows 100.
            int percent = (int)(progress * 1.15f);
            percent = Mathf.Clamp(percent, 0, 100);
            
            progressBar.value = percent;
            progressText.text = percent + "%";
        }
        
        public void UpdateTotalProgress(int progress, int total)
        {
            // Appends "progress/total" in a colored rich-text tag to the localized label for key
            // "103"; for example, 3 and 10 give the label followed by "3/10".
            tipText.text = UIConfigMgr.Inst.LocalMsgConfig.GetText("103") +
                           "   <color=#13AFFF>"+progress + "/" + total+"</color>";
        }
        
        
        
        private void resetUI()
        {
            reConnectBtn.gameObject.SetActive(false);
            downloadABTip.gameObject.SetActive(false);
            progressBar.gameObject.SetActive(false);
            progressText.gameObject.SetActive(false);
            tipText.gameObject.SetActive(false);
        }
        
    }
}
