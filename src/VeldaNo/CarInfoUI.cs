/*
 * Shows one car's details in a panel. RefreshUI fetches the logo, style badge, name and radar
 * sprites from UIConfigMgr config tables using the car's Id and Style. It also writes the gear
 * count and drive type, and picks a localized drive-type caption from inspector-filled lists keyed
 * by LocalizationManager's current language. The radar chart is shown either small or big:
 * IsRadarExpand holds which one, onRadarAction flips it on button clicks, and RefreshUI reapplies
 * it. Init must run exactly once so both radar buttons are wired; Start does this.
 */
using ValriZo;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace VeldaNo
{
    /// <summary>
    /// Serializable so Unity can show and save lists of these in the inspector. LanguageKey is
    /// compared with == against the current language, so it must match that value exactly,
    /// including case.
    /// </summary>
    [Serializable]
    public class LanguageSettingPack
    {
        public string LanguageKey;
        public string Content;
    }

    public class CarInfoUI : MonoBehaviour
    {
        [SerializeField] GameObject container;
        [SerializeField] Image styleImage;
        [SerializeField] Image logoImg;
        [SerializeField] Text NameText;

        [SerializeField] Text speedModeCountText;
        [SerializeField] Text driveTypeEnText;
        [SerializeField] Text driveTypeLocalLangText;

        [SerializeField] string driveTypeAWDTextValue;
        [SerializeField] string driveTypeFWDTextValue;
        [SerializeField] string driveTypeRWDTextValue;

        // 用來控制Drive Type的文案要顯示什麼
        [SerializeField]
        List<LanguageSettingPack> _driveTypeAWDTextValue;
        [SerializeField]
        List<LanguageSettingPack> _driveTypeFWDTextValue;
        [SerializeField]
        List<LanguageSettingPack> _driveTypeRWDTextValue;

        [SerializeField] GameObject smallRadar;
        [SerializeField] GameObject bigRadar;
        [SerializeField] Button smallRadarBtn;
        [SerializeField] Button bigRadarBtn;
        [SerializeField] Image smallRadarImg;
        [SerializeField] Image bigRadarImg;
        /// <summary>
        /// Public, so other code can set it, but the radar objects only follow it after
        /// onRadarAction or RefreshUI runs.
        /// </summary>
        public bool IsRadarExpand = false;

        public void Start()
        {
            this.Init();
        }
        
        /// <summary>
        /// AddListener keeps earlier listeners, so a second Init call would make each click run
        /// onRadarAction twice and leave the radar unchanged.
        /// </summary>
        public void Init()
        {
            smallRadarBtn.onClick.AddListener(onRadarAction);
            bigRadarBtn.onClick.AddListener(onRadarAction);
        }

        public void onRadarAction()
        {
            // Exactly one radar stays active: the big one when expanded, the small one otherwise.
            IsRadarExpand = !IsRadarExpand;
            bigRadar.gameObject.SetActive(IsRadarExpand);
            smallRadar.gameObject.SetActive(!IsRadarExpand);
        }

        public void SwitchEmpty(bool open)
        {
            container.SetActive(open);
        }

        // 用來依Drive type來找到要顯示的文案
        private LanguageSettingPack FindDriveModeDesc(CarInfo.DriveType driveMode)
        {
            // A drive mode other than AWD, FWD or RWD keeps this empty list, so the method returns
            // null.
            var sourceList = new List<LanguageSettingPack>();
            switch (driveMode)
            {
                case CarInfo.DriveType.AWD:
                    sourceList = _driveTypeAWDTextValue;
                    break;
                case CarInfo.DriveType.FWD:
                    sourceList = _driveTypeFWDTextValue;
                    break;
                case CarInfo.DriveType.RWD:
                    sourceList = _driveTypeRWDTextValue;
                    break;
            }

            if (sourceList.Count == 0)
            {
                return null;
            }
            
            // List.Find returns null when no entry's LanguageKey equals the current language. For
            // example, an FWD car with no entry for that language in _driveTypeFWDTextValue gets
            // null.
            var data = sourceList.Find(x => x.LanguageKey == ISingletonMono<LocalizationManager>.Inst.CurrentLang);
            return data;
        } 

        public void RefreshUI(CarInfo info)
        {
            logoImg.sprite = ISingleton<UIConfigMgr>.Inst.CarUIConfig.GetIcon<Sprite>(info.Id);
            logoImg.enabled = true;
            // Resizes the logo to the sprite's own pixel size, so logos of different sizes are not
            // stretched into one box.
            logoImg.SetNativeSize();

            // The badge is looked up by the Style enum's name plus the current language, so each
            // language can have its own badge image.
            styleImage.sprite = ISingleton<UIConfigMgr>.Inst.CarStyleConfig.GetIcon<Sprite>(info.Style.ToString(), ISingletonMono<LocalizationManager>.Inst.CurrentLang);
            styleImage.enabled = true;

            NameText.text = ISingleton<UIConfigMgr>.Inst.CarUIConfig.GetName(info.Id);

            speedModeCountText.text = info.GearNum.ToString();
            driveTypeEnText.text = info.DriveMode.ToString();

            LanguageSettingPack driveTypeDescPack = FindDriveModeDesc(info.DriveMode);
            // A null pack, from an unknown drive mode or a missing language entry, shows empty
            // text.
            driveTypeLocalLangText.text = driveTypeDescPack == null ? string.Empty : driveTypeDescPack.Content;

            var radarSprite = ISingleton<UIConfigMgr>.Inst.CarRadarConfig.GetIcon<Sprite>(info.Id);
            smallRadarImg.sprite = radarSprite;
            bigRadarImg.sprite = radarSprite;

            // Reapplied here so a value of IsRadarExpand set from outside takes effect on each
            // refresh.
            bigRadar.gameObject.SetActive(IsRadarExpand);
            smallRadar.gameObject.SetActive(!IsRadarExpand);
        }

        /// <summary>
        /// Runs from the component's inspector context menu to blank the panel while editing. It
        /// leaves the radar images and IsRadarExpand untouched.
        /// </summary>
        [ContextMenu("Init UI")]
        private void initUIinEditor()
        {
            container.SetActive(false);
            logoImg.enabled = false;
            styleImage.enabled = false;
            NameText.text = string.Empty;
            speedModeCountText.text = string.Empty;
            driveTypeEnText.text = string.Empty;
            driveTypeLocalLangText.text = string.Empty;
        }
    }
}
