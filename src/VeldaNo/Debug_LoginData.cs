/*
 * Provides a debug panel for viewing, copying and replacing the stored login profile. The profile
 * is shown as one dot-separated string of six fields: the app player ID, followed by five values
 * loaded from LobbyClient's LandeTo client. Copy and paste move that string between the label and
 * the system clipboard. Save parses the clipboard, writes the fields back, closes the panel and
 * restarts the game. The labels are refreshed whenever the component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using Ark;

namespace VeldaNo
{
    public class Debug_LoginData : MonoBehaviour
    {
        public bool IsNeedRefreshData;
        [SerializeField] private Text loginDataText = null;
        [SerializeField] private Button copyBtn = null;
        [SerializeField] private Button pastBtn = null;
        [SerializeField] private Button saveBtn = null;
        [SerializeField] private GameObject loginDataPanel = null;

        [SerializeField] private Text playerIDText = null;
        [SerializeField] private Text fromTypeText = null;
        [SerializeField] private Text fromIDText = null;
        [SerializeField] private Text fromTokenText = null;
        [SerializeField] private Text autoIDText = null;
        [SerializeField] private Text inviteCodeText = null;

        private void Start()
        {
            copyBtn.onClick.AddListener(() =>
            {
                // Copy places the six-field login string on the system clipboard; paste only
                // changes the label and saves nothing.
                ClipboardHelper.ClipBoard = loginDataText.text;
            });

            pastBtn.onClick.AddListener(() =>
            {
                loginDataText.text = ClipboardHelper.ClipBoard;
            });

            saveBtn.onClick.AddListener(() =>
            {
                // Save parses the clipboard contents directly, not the label, so pasting into the
                // label first is not needed.
                var isSuccess = setLoginProfile(ClipboardHelper.ClipBoard);
                if (isSuccess) {
                    RefreshUI();
                    loginDataPanel.SetActive(false);
                    GameManager.Inst.ReStart();
                }
            });
        }

        private void OnEnable()
        {
            RefreshUI();
        }

        private string createLoginString(LandeTo.PlayerLoginData data)
        {
            // Builds "AppPlayerID.FromType.FromId.FromToken.AutoId.InviteCode". An empty FromType
            // yields an empty string, and setLoginProfile rejects that, because splitting "" gives
            // one part.
            if (data.FromType != string.Empty)
            {
                var text = GameManager.Inst.AppPlayerID + "." + data.FromType + "." + data.FromId + "." + data.FromToken + "." + data.AutoId + "." + data.InviteCode;
                return text;
            }
            else
            {
                return string.Empty;
            }
        }

        private bool setLoginProfile(string s) {
            // Exactly six parts are required, e.g. "p1.guest.abc.tok.7.X" splits into six. A field
            // that itself contains '.' changes the count, so the string is rejected and nothing is
            // saved.
            var result = s.Split('.');
            if (result.Length == 6) {
                var Client = LobbyClient.Inst.LandeTo;
                // Parts 1 to 5 are passed in the same order createLoginString wrote them, and part
                // 0 becomes the app player ID.
                Client.SavePlayerData(result[1], result[2], result[3], result[4], result[5]);
                GameManager.Inst.AppPlayerID = result[0];
                GameManager.Inst.IsLoginBefore = true;
                return true;
            } else {
                return false;
            }
        }

        public void RefreshUI()
        {
            // Until LandeTo exists the labels keep their previous text.
            if (LobbyClient.Inst.LandeTo != null)
            {
                var data = LobbyClient.Inst.LandeTo.LoadPlayerData();
                loginDataText.text = createLoginString(data);
                playerIDText.text = GameManager.Inst.AppPlayerID;
                fromTypeText.text = data.FromType;
                fromIDText.text = data.FromId;
                fromTokenText.text = data.FromToken;
                autoIDText.text = data.AutoId;
                inviteCodeText.text = data.InviteCode;
            }
        }

        public void Reset() {
            loginDataText.text = string.Empty;
        }
    }
}
