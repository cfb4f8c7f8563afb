using UnityEngine;
using UnityEngine.UI;
using ValriZo;

namespace VeldaNo
{
    /// <summary>
    /// 所在地UI
    /// </summary>
    public class LocationUI : MonoBehaviour
    {
        /// <summary>
        /// toggle
        /// </summary>
        [SerializeField]
        private Toggle toggle;

        /// <summary>
        /// toggle
        /// </summary>
        public Toggle Toggle { get { return toggle; } }

        /// <summary>
        /// 名稱文字
        /// </summary>
        [SerializeField]
        private Text nameText;

        /// <summary>
        /// 佩戴文字
        /// </summary>
        [SerializeField]
        private Text usingNameText;

        /// <summary>
        /// 背景
        /// </summary>
        [SerializeField]
        private GameObject[] bgs;

        /// <summary>
        /// 佩戴id
        /// </summary>
        public string Id { get; private set; }

        /// <summary>
        /// 開關背景
        /// </summary>
        /// <param name="index"></param>
        public void SwitchBg(int index)
        {
            // Exactly one background is active; an index outside the array leaves all of them off.
            for(int i = 0; i < bgs.Length; i++)
            {
                bgs[i].SetActive(index == i);
            }
        }

        /// <summary>
        /// 刷新UI
        /// </summary>
        /// <param name="id"></param>
        public void RefreshUI(string id)
        {
            // Both texts show the same name; SwitchEquip decides which one is visible.
            string name = ISingleton<UIConfigMgr>.Inst.LocationConfig.GetText(id);
            nameText.text = name;
            usingNameText.text = name;
            // Id is compared with the player's location in setEquipLocation; empty slots get an
            // empty id.
            Id = id;
        }

        /// <summary>
        /// 開關佩戴
        /// </summary>
        /// <param name="isUse"></param>
        public void SwitchEquip(bool isUse)
        {
            if (isUse)
            {
                // The equipped row shows the using text in place of the normal name.
                nameText.gameObject.SetActive(false);
                usingNameText.gameObject.SetActive(true);
            }
            else
            {
                nameText.gameObject.SetActive(true);
                usingNameText.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 開關空資料
        /// </summary>
        /// <param name="isEmpty"></param>
        public void SwitchEmpty(bool isEmpty)
        {
            // Only the normal name is hidden; the using text keeps whatever state SwitchEquip left
            // it in.
            nameText.gameObject.SetActive(!isEmpty);
        }
    }
}
