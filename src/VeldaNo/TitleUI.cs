/*
 * Displays one title row and asks TitleUIHandler to equip it when clicked. RefreshUI sets the id
 * that the click handler sends, so a pooled row reused for another title sends the new id.
 */
using ValriZo;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace VeldaNo
{
	public class TitleUI : MonoBehaviour
	{
		[SerializeField]
		private Text _titleText;
		[SerializeField]
		private Text _titleTextDark;
		[SerializeField]
		private Text _conditionText;
		[SerializeField]
		private Text _conditionTextDark;

		[SerializeField]
		private GameObject _equipObj;

		[SerializeField]
		private GameObject _darkObj;

		[SerializeField]
		private Button _button;
		private UnityAction onEquipAction;

		private string _id;

		public void Start()
		{
			onEquipAction = () => {
				// The handler is fetched at click time from the Title UI entity rather than
				// cached.
				TitleUIHandler _handler = ISingletonMono<ArkUIMgr>.Inst.GetUIEntity(UI.Title).GetComponent<TitleUIHandler>();
				_handler.SetTitle(_id);
			};
			_button.onClick.AddListener(onEquipAction);
		}


		public void RefreshUI(string id, bool own, bool equip)
		{
			// An unowned title is never shown as equipped, is darkened, cannot be clicked, and
			// writes its text to the dark labels. An owned one writes to the normal labels.
			if (!own)
			{
				equip = false;
			}
			_id = id;
			_darkObj.SetActive(!own);
			SwitchEquip(equip);
			SwitchInteractable(own);

			TitleUIInfo _titleInfo = UIConfigMgr.Inst.TitleConfig.GetUIInfo(id);

			if (own)
			{
				_titleText.text = _titleInfo.Name;
				_conditionText.text = _titleInfo.GetWay;

			}
			else
			{
				_titleTextDark.text = _titleInfo.Name;
				_conditionTextDark.text = _titleInfo.GetWay;
			}
		}

		public void SwitchEquip(bool equip)
		{
			_equipObj.SetActive(equip);
		}

		public void SwitchInteractable(bool interactable)
		{
			_button.interactable = interactable;
		}
	}


}
