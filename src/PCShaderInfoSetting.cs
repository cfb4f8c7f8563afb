/*
 * Stores per-character colour presets as a ScriptableObject asset, made of three lists of
 * SettingValues for hair, eye and eyebrow. PCShaderInfo reads these lists by numeric ID and copies
 * the chosen entries into its material. Each SettingValues entry bundles the colours and floats
 * that PCShaderInfo writes to one part's shader properties.
 */
using System.Collections.Generic;
using UnityEngine;

public class PCShaderInfoSetting : ScriptableObject
{
    #region PlayerSetting
    [SerializeField]
    private List<SettingValues> _hairColorValues;

    [SerializeField]
    private List<SettingValues> _eyeColorValues;

    [SerializeField]
    private List<SettingValues> _eyeBrowValues;

    /// <summary>
    /// PCShaderInfo.Load indexes this list and the two below by ID. A null or empty string ID falls
    /// back to index 0, so that path needs at least one entry in each list.
    /// </summary>
    public List<SettingValues> HairColorValues
    {
        get
        {
            return _hairColorValues;
        }
        set { _hairColorValues = value; }
    }

    public List<SettingValues> EyeColorValues
    {
        get
        {
            return _eyeColorValues;
        }
        set { _eyeColorValues = value; }
    }

    public List<SettingValues> EyeBrowColorValues
    {
        get
        {
            return _eyeBrowValues;
        }
        set { _eyeBrowValues = value; }
    }

    /// <summary>
    /// A newly constructed SettingValues starts with white colours, threshold 0.5, grayscale level
    /// 1, highlight value 0.9 and highlight threshold 0.5. PCShaderInfo.Initial applies the
    /// highlight fields only from the hair slot.
    /// </summary>
    [System.Serializable]
    public class SettingValues
    {
        [SerializeField]
        private Color _mainColor = Color.white;
        [SerializeField]
        private Color _darkColor = Color.white;
        [SerializeField]
        private Color _lightColor = Color.white;
        [SerializeField]
        private float _threshold = 0.5f;
        [SerializeField]
        private float _grayScaleLevel = 1f;
        [SerializeField]
        private float _highLightValue = 0.9f;
        [SerializeField]
        private float _highLightThres = 0.5f;
        public string Info;

        public float HighLightThres
        {
            get
            {
                return _highLightThres; 
            }
            set
            {
                _highLightThres = value;
            }
        }
        public float HighLightValue
        {
            get
            {
                return _highLightValue;
            }
            set
            {
                _highLightValue = value;
            }
        }

        public Color LightColor
        {
            get
            {
                return _lightColor;
            }
            set
            {
                _lightColor = value;
            }
        }

        public Color MainColor
        {
            get
            {
                return _mainColor;
            }
            set
            {
                _mainColor = value;
            }
        }

        public Color DarkColor
        {
            get
            {
                return _darkColor;
            }
            set
            {
                _darkColor = value;
            }
        }

        public float Threshold
        {
            get
            {
                return _threshold;
            }
            set
            {
                _threshold = value;
            }
        }

        public float GrayScaleLevel
        {
            get
            {
                return _grayScaleLevel;
            }
            set
            {
                _grayScaleLevel = value;
            }
        }
    }
    #endregion
}
