/*
 * Fills one buff row from config. The icon is always set. A buff with detail shows a percentage
 * panel with a coloured total and a breakdown by source, and a buff without detail shows only its
 * name.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VeldaNo
{
    public class BuffUI : MonoBehaviour
    {
        [SerializeField] private GameObject _percentInfo;
        [SerializeField] private Text _percentEffectText;
        [SerializeField] private Text _percentDetailText;
        [SerializeField] private GameObject _normalInfo;
        [SerializeField] private Text _nomalEffectText;
        [SerializeField] private Image _icon;

        private string _id;

        public void RefreshUI(string id, BuffDetail detail)
        {
            _icon.sprite = ValriZo.ISingleton<UIConfigMgr>.Inst.BuffEffectConfig.GetIcon<Sprite>(id);

            if (detail != null)
            {
                RefreshPercentInfo(id, detail);
            }
            else
            {
                RefreshNormalInfo(id);
            }
        }

        /// <summary>
        /// Turns a multiplier into a percent figure, e.g. 1.5 gives 150. The caller prints it
        /// followed by a percent sign.
        /// </summary>
        private float GetPercent(float value)
        {
            return value * 100;
        }

        private void RefreshPercentInfo(string id, BuffDetail detail)
        {
            _percentInfo.SetActive(true);
            _normalInfo.SetActive(false);
            // For a Total of 1.25 the line reads the buff name, a space, 125 inside a colour tag,
            // then %.
            _percentEffectText.text = ValriZo.ISingleton<UIConfigMgr>.Inst.BuffEffectConfig.GetName(id) + " <color=#FFEE86>" + GetPercent(detail.Total) + "</color>%";

            // A source appears only when its factor is above 1. result starts empty, so the first
            // part added gets no separator.
            string result = string.Empty;

            if(detail.Item > 1)
            {
                // Example: with Item 1.2, Team 1 and Vip 1.1, the line shows the Item label with
                // 120%, then " x ", then the Vip label with 110%. Team is left out.
                result += GetDetailString("81", GetPercent(detail.Item), result == string.Empty);
            }

            if(detail.Team > 1)
            {
                result += GetDetailString("5", GetPercent(detail.Team), result == string.Empty);
            }

            if(detail.Vip > 1)
            {
                result += GetDetailString("87", GetPercent(detail.Vip), result == string.Empty);
            }

            _percentDetailText.text = result;
        }

        private void RefreshNormalInfo(string id)
        {
            _normalInfo.SetActive(true);
            _percentInfo.SetActive(false);
            _nomalEffectText.text = ValriZo.ISingleton<UIConfigMgr>.Inst.BuffEffectConfig.GetName(id);
        }

        /// <summary>
        /// first suppresses the leading " x " separator. The label comes from the profile text
        /// config by id.
        /// </summary>
        private string GetDetailString(string id, float percent, bool first)
        {
            string result = string.Empty;
            if (!first)
            {
                result = " x ";
            }

            result += ValriZo.ISingleton<UIConfigMgr>.Inst.ProfileConfig.GetText(id) + percent + "%";
            return result;
        }
    }
}
