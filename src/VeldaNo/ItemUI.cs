using UnityEngine;
using UnityEngine.UI;
using ValriZo;

namespace VeldaNo
{
    /// <summary>
    /// 道具UI
    /// </summary>
    public class ItemUI : MonoBehaviour
    {
        /// <summary>
        /// 名字
        /// </summary>
        [SerializeField]
        private Text _nameText;

        /// <summary>
        /// 數量文字
        /// </summary>
        [SerializeField]
        private Text _remainNumText;

        /// <summary>
        /// 圖標
        /// </summary>
        [SerializeField]
        private Image _icon;

        /// <summary>
        /// 自動使用
        /// </summary>
        [SerializeField]
        private GameObject _autoUse;

        /// <summary>
        /// 按鈕
        /// </summary>
        [SerializeField]
        private Button _button;

        /// <summary>
        /// 選擇操作類型
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <param name="ui"></param>
        public delegate void SelectAction(string id, string name, ItemUI ui);

        /// <summary>
        /// 選擇操作
        /// </summary>
        public SelectAction OnSelectAction;

        /// <summary>
        /// 選擇事件
        /// </summary>
        private UnityEngine.Events.UnityAction onSelectAction;

        /// <summary>
        /// 道具代碼
        /// </summary>
        private string _id = null;

        /// <summary>
        /// 自動使用參數(1.0)
        /// </summary>
        private bool _autoUsing = false;

        /// <summary>
        /// 自動使用參數(1.1)
        /// </summary>
        public bool AutoUsing { get { return _autoUsing; } }
        
        /// <summary>
        /// 道具使用辨識處理器
        /// </summary>
        private ItemUIHandler _itemUIHandler;

        /// <summary>
        /// 開始方法
        /// </summary>
        public void Start()
        {
            // The handler is fetched here but nothing in this class reads it afterwards.
            _itemUIHandler = ISingletonMono<ArkUIMgr>.Inst.GetUIComponent<ItemUIHandler>(UI.Item);
            // The delegate is looked up at click time, so a handler assigned after Start still
            // receives the click.
            onSelectAction = () =>
            {
                // 選擇動作
                if (OnSelectAction != null) { OnSelectAction(_id, _nameText.text, this); }
            };
            // 按鈕點擊
            _button.onClick.AddListener(onSelectAction);
        }

        /// <summary>
        /// 刷新UI
        /// </summary>
        /// <param name="id"></param>
        /// <param name="count"></param>
        /// <param name="autoUse"></param>
        public void RefreshUI(string id, int count, bool autoUse = false)
        {
            // The id must be set before the click can report it; the name sent on click is the
            // text set below.
            _id = id;
            _icon.sprite = ISingleton<UIConfigMgr>.Inst.ItemConfig.GetIcon<Sprite>(id);
            UpdateCount(count);
            SwitchAutoUse(autoUse);
            string name = ISingleton<UIConfigMgr>.Inst.ItemConfig.GetName(id);
            _nameText.text = name;
            // Pooled items may come back disabled from a previous hide, so every refresh
            // re-enables the button.
            SwitchInteractable(true);
        }

        /// <summary>
        /// 開關自動使用
        /// </summary>
        /// <param name="autoUse"></param>
        public void SwitchAutoUse(bool autoUse)
        {
            // The flag and the badge object are always set together so AutoUsing matches what the
            // player sees.
            _autoUsing = autoUse;
            _autoUse.SetActive(autoUse);
        }

        /// <summary>
        /// 數量更新
        /// </summary>
        /// <param name="count"></param>
        public void UpdateCount(int count)
        {
            // The count is shown as is; zero or negative values are not filtered here.
            _remainNumText.text = count.ToString();
        }

        /// <summary>
        /// 開關按鈕Interactable
        /// </summary>
        /// <param name="interactable"></param>
        public void SwitchInteractable(bool interactable)
        {
            _button.interactable = interactable;
        }
    }
}
