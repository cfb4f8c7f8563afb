/*
 * Lets a tester choose which server configuration the app starts against, and persists that choice
 * to PlayerPrefs. Four mutually exclusive toggles set Type and decide which URL fields can be
 * edited. Each input field's listener mirrors its text into a public field. Init loads starting
 * values from the local config and PlayerPrefs. Confirm checks the version format, then saves and
 * raises OnSetFinished. GetCurLoginURL turns the login text into a URL, either as given or by
 * mapping a server-location name through ServerInfo.
 */
using ValriZo;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace VeldaNo
{
    public class Debug_Network : MonoBehaviour
    {
        /// <summary>
        /// Official and Test lock the config URL to a fixed constant, Custom makes the config URL
        /// editable, and Develop makes the login URL editable instead.
        /// </summary>
        public enum LoginType
        {
            Official = 0,
            Test,
            Custom,
            Develop,
        }

        public LoginType Type = LoginType.Test;

        /// <summary>
        /// Invoked only after Confirm has validated the version and saved the settings.
        /// </summary>
        public Action OnSetFinished = null;

        public string CurConfigURL;

        public string CurVersion;

        public string CustomAssetBundleURL;

        /// <summary>
        /// Starts null and is filled by loadData, so Init must run before GetCurLoginURL, which
        /// calls Contains on it.
        /// </summary>
        private string curLoginURL = null;
        /// <summary>
        /// Set only by GetCurLoginURL when the login text is a location name; Debug_PlayerData
        /// reads it to reach debug endpoints in Develop mode.
        /// </summary>
        public ServerInfo.ServerLocation CustomServer;

        [SerializeField] private Toggle officialConfigTog = null;
        [SerializeField] private Toggle testConfigTog = null;
        [SerializeField] private Toggle customConfigTog = null;
        [SerializeField] private Toggle developConfigTog = null;
        [SerializeField] private InputField configURLInput = null;
        [SerializeField] private InputField versionInput = null;
        [SerializeField] private InputField loginURLInput = null;
        [SerializeField] private InputField assetBundleURLInput = null;
        [SerializeField] private Text verMsgText = null;
        [SerializeField] private Button confirmBtn = null;

        [SerializeField] private Button sheepBtn = null;
        [SerializeField] private Button jamkaoBtn = null;
        [SerializeField] private Button dragonBtn = null;
        [SerializeField] private Button itingBtn = null;

        private const string officialConfigURL = "https://official-config.example/AppConfig.txt";
        private const string testConfigURL = "https://test-config.example/AppConfig.txt";

        private void Start()
        {
            // Each preset toggle acts only when switched on. Filling the config field fires
            // configURLInput's listener, which also updates CurConfigURL; then both URL fields are
            // locked.
            officialConfigTog.onValueChanged.AddListener((bool isOn) =>
            {
                if (isOn)
                {
                    configURLInput.text = officialConfigURL;
                    Type = LoginType.Official;
                    loginURLInput.interactable = false;
                    configURLInput.interactable = false;
                }
            });

            testConfigTog.onValueChanged.AddListener((bool isOn) =>
            {
                if (isOn)
                {
                    configURLInput.text = testConfigURL;
                    Type = LoginType.Test;
                    loginURLInput.interactable = false;
                    configURLInput.interactable = false;
                }
            });

            customConfigTog.onValueChanged.AddListener((bool isOn) =>
            {
                if (isOn)
                {
                    // Custom keeps whatever config URL the field last held and unlocks it for
                    // editing.
                    configURLInput.interactable = true;
                    loginURLInput.interactable = false;
                    Type = LoginType.Custom;
                }
            });

            developConfigTog.onValueChanged.AddListener((bool isOn) => {
                if (isOn) {
                    loginURLInput.interactable = true;
                    configURLInput.interactable = false;
                    sheepBtn.gameObject.SetActive(true);
                    jamkaoBtn.gameObject.SetActive(true);
                    dragonBtn.gameObject.SetActive(true);
                    itingBtn.gameObject.SetActive(true);
                    Type = LoginType.Develop;
                } else {
                    sheepBtn.gameObject.SetActive(false);
                    jamkaoBtn.gameObject.SetActive(false);
                    dragonBtn.gameObject.SetActive(false);
                    itingBtn.gameObject.SetActive(false);
                }
            });

            // The input listeners keep the public fields in step with the edits, so saveData and
            // GetCurLoginURL see the latest text.
            configURLInput.onValueChanged.AddListener((string content) =>
            {
                CurConfigURL = configURLInput.text;
            });

            versionInput.onValueChanged.AddListener((string content) =>
            {
                this.CurVersion = versionInput.text;
            });

            assetBundleURLInput.onValueChanged.AddListener((string content) =>
            {
                this.CustomAssetBundleURL = assetBundleURLInput.text;
            });

            loginURLInput.onValueChanged.AddListener((string content) =>
            {
                curLoginURL = loginURLInput.text;
            });

            confirmBtn.onClick.AddListener(() =>
            {
                var splitElem = versionInput.text.Split('.');
                if (splitElem.Length == 3)
                {
                    saveData();
                    if (OnSetFinished != null)
                    {
                        OnSetFinished();
                    }
                    verMsgText.text = string.Empty;
                }
                else
                {
                    verMsgText.text = "版本號格式不正確!";
                }
            });

            // The preset buttons write server-location names that GetCurLoginURL resolves through
            // Enum.Parse.
            sheepBtn.onClick.AddListener(() => {
                loginURLInput.text = "Sheep";
            });

            jamkaoBtn.onClick.AddListener(() => {
                loginURLInput.text = "JamKao";
            });

            dragonBtn.onClick.AddListener(() => {
                loginURLInput.text = "Dragon";
            });

            itingBtn.onClick.AddListener(() => {
                loginURLInput.text = "Iting";
            });
        }

        public void Init()
        {
            loadData();
        }

        private void loadData()
        {
            var testURL = PlayerPrefs.GetString("DEBUG_NETWORK_CONFIGURL", testConfigURL);
            // The config URL shown comes from the first entry of the local config's lobby URL
            // array. The version also comes from the local config and is never stored in
            // PlayerPrefs.
            this.CurConfigURL = GameManager.Inst.LocalConfig.LobbyConfigURLAry[0];
            configURLInput.text = this.CurConfigURL;

            this.CurVersion = GameManager.Inst.LocalConfig.Version;
            versionInput.text = this.CurVersion;

            // The login URL and the asset-bundle URL are restored from PlayerPrefs, and are empty
            // if they were never saved.
            var uls = PlayerPrefs.GetString("DEBUG_NETWORK_LOGINURL", string.Empty);
            this.curLoginURL = uls;
            loginURLInput.text = this.curLoginURL;

            var assetBundleURL = PlayerPrefs.GetString("DEBUG_ASSETBUNDLE_URL", string.Empty);
            this.CustomAssetBundleURL = assetBundleURL;
            assetBundleURLInput.text = this.CustomAssetBundleURL;
        }

        private void saveData()
        {
            var oriLoginURL = PlayerPrefs.GetString("DEBUG_NETWORK_LOGINURL", string.Empty);
            // The account is marked inactive only when a login URL was saved earlier and now
            // differs. A first save from empty leaves the flag alone.
            if (oriLoginURL != string.Empty && this.curLoginURL != oriLoginURL)
            {
                GameManager.Inst.IsActiveAcc = false;
            }

            PlayerPrefs.SetString("DEBUG_NETWORK_CONFIGURL", this.CurConfigURL);
            PlayerPrefs.SetString("DEBUG_NETWORK_LOGINURL", this.curLoginURL);
            PlayerPrefs.SetString("DEBUG_ASSETBUNDLE_URL", this.CustomAssetBundleURL);
        }

        public string GetCurLoginURL() {
            // Text containing "http" is returned as a full URL. Any other non-empty text must
            // match a ServerLocation name exactly; Enum.Parse is case-sensitive and throws
            // ArgumentException otherwise. A preset name is stored in CustomServer and mapped to
            // that server's URL, and empty text returns empty.
            if (this.curLoginURL.Contains("http")) {
                return this.curLoginURL;
            } else if (this.curLoginURL != string.Empty) {
                CustomServer = (ServerInfo.ServerLocation)Enum.Parse(typeof(ServerInfo.ServerLocation), this.curLoginURL);
                return ServerInfo.GetGameServerURL(CustomServer);
            }
            return string.Empty;
        }
    }
}
