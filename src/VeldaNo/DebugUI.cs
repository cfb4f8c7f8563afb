/*
 * A debug overlay that opens from a floating button and holds sub-panels for network settings,
 * player data, team data, language and login data. Start attaches listeners to the open and close
 * buttons and to each tab toggle, then shows the open button after a short delay. Each toggle
 * drives its panel directly: switching one on resets its editor where it has one, and switching it
 * off hides the panel. Closing the overlay checks whether the player or team editors changed data
 * and, if so, asks the user to confirm a flow reset.
 */
using ValriZo;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Events;

namespace VeldaNo
{
    public class DebugUI : ISingletonMonoDynamic<DebugUI>
    {
        [SerializeField]
        private GameObject OpenButton;

        [SerializeField]
        private GameObject panel;
        [SerializeField]
        private Button openBtn;
        [SerializeField]
        private Button closeBtn;
        [SerializeField]
        private Text msgText;
        [SerializeField]
        private Text configURLText;
        [SerializeField]
        private Text versionText;
        [SerializeField]
        private Text getKeyURLText;
        [SerializeField]
        private Text loginURLText;

        [SerializeField]
        private GameObject childrenToggleRoot;

        public Debug_Network Network;
        [SerializeField]
        private GameObject networkPanel;

        public Debug_PlayerData PlayerData;
        public Debug_TeamData TeamData;

        [SerializeField]
        private Toggle playerDataTog;
        public Toggle PlayerDataTog
        {
            get { return playerDataTog; }
        }
        [SerializeField]
        private GameObject playerDataPanel;

        public Debug_Language language;
        [SerializeField]
        private Toggle languageTog;
        [SerializeField]
        private GameObject languagePanel;
        [SerializeField]
        private Toggle loginDataTog;
        [SerializeField]
        private GameObject loginDataPanel;
        [SerializeField]
        private Toggle teamDataTog;
        [SerializeField]
        private GameObject teamDataPanel;

        private static UnityAction ls = null; 

        void Start()
        {
            openBtn.onClick.AddListener(() =>
            {
                panel.SetActive(true);
                OpenButton.SetActive(false);
            });

            closeBtn.onClick.AddListener(() =>
            {
                // Turning off the toggles in playerDataTog's group fires each changed toggle's
                // listener with false, which hides the matching panel before the overlay closes.
                playerDataTog.group.SetAllTogglesOff();
                panel.SetActive(false);
                // The open button also stays hidden after closing, and it returns only when
                // ShowOpenButton is called again.
                OpenButton.SetActive(false);
                msgText.text = string.Empty;
                // The flags are cleared before the popup, so a second close does not prompt again.
                // Confirming the popup sends the flow to its Reset state.
                if (PlayerData.IsNeedRefreshData || TeamData.IsNeedRefreshData)
                {
                    PlayerData.IsNeedRefreshData = false;
                    TeamData.IsNeedRefreshData = false;
                    ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.ConfirmMsg, "資料已更新，重新登入同步資料", () =>
                    {
                        ValriZoFlow.Inst.GoTo<ValriZoFlow.Reset>();
                    });
                }
            });

            playerDataTog.onValueChanged.AddListener((isOn) =>
            {
                // Reset runs only when the tab is switched on, so the editor reloads each time the
                // tab opens, not when it closes.
                if (isOn)
                {
                    PlayerData.Reset();
                }
                playerDataPanel.SetActive(isOn);
            });

            languageTog.onValueChanged.AddListener((isOn) =>
            {
                if (isOn)
                { 
                    language.Reset();
                }
                languagePanel.SetActive(isOn);
            });
            
            loginDataTog.onValueChanged.AddListener((isOn) =>
            {
                loginDataPanel.SetActive(isOn);
            });

            teamDataTog.onValueChanged.AddListener((isOn) =>
            {
                if (isOn)
                {
                    TeamData.Reset();
                }
                teamDataPanel.SetActive(isOn);
            });

            ShowOpenButton();
        }

        IEnumerator ActivateOpenButton()
        {
            // WaitForSeconds counts scaled time, so the button appears 0.1 s later and stays
            // hidden while Time.timeScale is 0. The coroutine also stops if this GameObject is
            // deactivated first.
            yield return new WaitForSeconds(0.1f);
            OpenButton.SetActive(true);
        }

        public void ShowOpenButton()
        {
            StartCoroutine(ActivateOpenButton());
        }

        public void SetConfigURLText(string content)
        {
            configURLText.text = content;
        }

        public void SetVersionText(string content)
        {
            versionText.text = content;
        }

        public void SetGetKeyText(string content)
        {
            getKeyURLText.text = content;
        }

        public void SetLoginText(string content)
        {
            loginURLText.text = content;
        }

        public void SwitchNetworkPanel(bool open, System.Action onConfirm)
        {
            if (open)
            {
                // The callback is assigned only when opening, and closing leaves the last one in
                // place. onConfirm must be non-null, because the callback calls it unchecked
                // before hiding the panel and copying the network's current config URL and version
                // into the labels.
                Network.OnSetFinished = () =>
                {
                    onConfirm();
                    networkPanel.SetActive(false);
                    configURLText.text = Network.CurConfigURL;
                    versionText.text = Network.CurVersion;
                };
            }
            networkPanel.SetActive(open);
        }

        public void SwitchSetOptionPanel(bool open)
        {
            childrenToggleRoot.SetActive(open);
            if (open)
            {
                // Opening clears all tabs first and then passes msgText to the Init of both the
                // player and team editors.
                playerDataTog.group.SetAllTogglesOff();
                PlayerData.Init(msgText);
                TeamData.Init(msgText);
            }
        }
    }
}
