/*
 * Tints a UI Image's character portrait by driving shader properties on a per-component copy of
 * its material. UIShaderInfoBase.LoadData clones the raw material once and resolves a PCSetting.
 * It then reads the PCShaderInfoSetting preset named after the character, which it takes from the
 * parent object's name when that name holds a boy or girl token. PCShaderInfo maps the hair, eye
 * and eyebrow slots (indices 0, 1 and 2) to shader property names, writes SettingValues into the
 * material through Initial and reads them back through GetResult. Every Load path goes through
 * Initial, which calls LoadData first, so the preset is re-read before any values are applied.
 * InitialChara is the static entry point that attaches and loads the component for a sprite whose
 * name marks it as a character.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using ch.sycoforge.Decal;

public class UIShaderInfoBase : MonoBehaviour
{
    /// <summary>
    /// InitialChara sets HasCharacterLoad to true right after it calls LoadData on this component.
    /// </summary>
    public bool HasCharacterLoad;
    public bool HasComponentLoaded;

    /// <summary>
    /// Pc角色
    /// </summary>
    public PCCharacter FocusCharacter;

    /// <summary>
    /// 擁有的髮型ID清單
    /// </summary>
    public List<string> HairList;

    /// <summary>
    /// 擁有的眼睛ID清單
    /// </summary>
    public List<string> EyeList;

    /// <summary>
    /// 目前的部分權限髮型ID
    /// </summary>(使用者選的辨別)
    public string TargetHair;


    /// <summary>
    /// 目前的部分權限眼睛
    /// </summary>(使用者選的辨別)
    public string TargetEye;

    /// <summary>
    /// 目前的批號
    /// </summary>
    public int TargetHairSn;

    /// <summary>
    /// 目前玩家的編號
    /// </summary>
    public int TargetEyeSn;

    //目前的角色編號
    public int CharacterSn;

    /// <summary>
    /// 目前角色的設定值
    /// </summary>
    public PCShaderInfoSetting SettingCur;
    /// <summary>
    /// Per-component copy of _rawMaterial, made by LoadData and assigned to the Image. Every
    /// SetColor, SetFloat and Get call in PCShaderInfo goes to this copy, so the raw material asset
    /// itself is never written. It stays null until LoadData has cloned.
    /// </summary>
    protected Material _material;

    [SerializeField]
    protected Material _rawMaterial;

    [SerializeField]
    protected Texture _mask;

    /// <summary>
    /// Guards the clone, so repeated LoadData calls (one per Initial or Load) reuse the same copy
    /// instead of instantiating a new material each time.
    /// </summary>
    protected bool _isClone;

    protected PCSetting _pcSetting;

    private const string _dataPath = "Assets/ResourceAB/Config/PCSetting";

    public PCSetting Setting
    {
        get
        {
            return _pcSetting;
        }
    }

    ///<summary>
    /// 顏色裁切貼圖
    /// </summary> 
    public Texture Mask
    {
        get
        {
            return _mask;
        }
        set
        {
            _mask = value;
        }
    }

    /// <summary>
    /// 材質素材
    /// </summary>
    public Material RawMaterial
    {

        get
        {
            return _rawMaterial;
        }
        set
        {
            _rawMaterial = value;
        }
    }

    public virtual void Save(PCShaderInfoSetting.SettingValues[] values) { }
    public virtual void Load(PCShaderInfoSetting.SettingValues[] values) { }
    /// <summary>
    /// Needs an Image on this GameObject and a parent transform. It returns early, leaving
    /// _material and SettingCur as they were, when no raw material is assigned.
    /// </summary>
    public void LoadData(PCSetting pcsetting = null)
    {

        var ui = GetComponent<Image>();
        var mat = _rawMaterial;
        if (mat == null)
        {
            return;
        }
        if (_isClone == false)
        {
            _material = Instantiate(mat);
            _isClone = true;
            ui.material = _material;
        }
        #region 判斷是否有外部設定檔載入機制
        // A setting passed in replaces the cached one. Otherwise the cached one is kept, and the
        // asset is loaded only when nothing is cached yet. The as-cast yields null if the loaded
        // object is not a PCSetting.
        if (pcsetting)
        {
            _pcSetting = pcsetting;
        }
        if (!_pcSetting)
        {
            _pcSetting = AssetLoader.Load<Object>("Config", "PCSetting", ".asset") as PCSetting;
        }
        #endregion
        var spliter = '_';
        // Example: a parent named "Head_girl_02_x" splits into Head, girl, 02 and x. The loop
        // finds girl at index 1, and the enum name becomes "girl_02".
        var parents =  transform.parent.name.Split(spliter);
        // If no such token is found, the FocusCharacter set by the caller is kept.
        int level = -1;
        // The bound stops one short of the last token so that parents[level + 1] always exists; a
        // name that ends in a bare boy or girl token is not matched. System.Enum.Parse throws if
        // the joined name is not a PCCharacter member.
        for (int i = 0; i < parents.Length - 1; i++)
        {
            if(parents[i].CompareTo("boy") == 0 || parents[i].CompareTo("girl") == 0)
            {
                level = i;
                break;
            }
        }
        // Otherwise it overwrites any FocusCharacter set by the caller, so the parent name decides
        // which preset asset is read.
        if (level >= 0)
            FocusCharacter = (PCCharacter)System.Enum.Parse(typeof(PCCharacter), parents[level] + spliter.ToString() + parents[level + 1]);
        // Reads the preset by the enum's text, e.g. girl_02 loads girl_02.asset from GameRes.
        // SettingCur becomes null if the result is not a PCShaderInfoSetting, and the Load
        // overloads index into it.
        SettingCur = AssetLoader.Load<Object>("GameRes", $"{FocusCharacter.ToString()}.asset") as PCShaderInfoSetting;
    }

    /// <summary>
    /// The base version ignores values. PCShaderInfo overrides it to apply them after LoadData has
    /// run.
    /// </summary>
    public virtual void Initial(PCShaderInfoSetting.SettingValues[] values)
    {
        LoadData();
    }
}
public class PCShaderInfo : UIShaderInfoBase
{
    private PCCharacter _character;
    public PCCharacter Character { get { return _character; } set { _character = value; } }
    #region 各部位ID
    #region 基本4部位
    /// <summary>
    /// 壓板參數
    /// </summary>
    public class InfoBase
    {
        /// <summary>
        /// These build shader property names for one part. The color, dark color, threshold and
        /// grayscale names are the part key plus a suffix, e.g. "_Hair" + "Threshold" gives
        /// "_HairThreshold". The clip texture and highlight names are returned without the key, so
        /// every part resolves them to the same material property.
        /// </summary>
        protected const string _colorString = "Color"; // hair color
        protected const string _darkColorString = "DarkColor"; // secondry color
        protected const string _thesholdString = "Threshold"; // Clamp threshold
        protected const string _grayScaleString = "GrayColorVector"; // Grayscale convert
        protected const string _colorClipTex = "_ColorClipTex";
        protected const string _highLightValue = "_HighLightThreshold";
        protected const string _WhiteThreshold = "_WhiteThreshold";
        protected const string _highLightColor = "_WhiteColor";
        protected string _key = string.Empty;

        public InfoBase(string key)
        {
            _key = key;
        }

        public string HighLightValueString
        {
            get
            {
                return _highLightValue;
            }
        }

        public string HighLightColorString
        {
            get
            {
                return _highLightColor;
            }
        }

        public string HighLightThresholdString
        {
            get
            {
                return _WhiteThreshold;
            }
        }

        public string ColorString
        {
            get
            {
                return _key + _colorString;
            }
        }

        public string DarkColorString
        {
            get
            {
                return _key + _darkColorString;
            }
        }



        public string ThesholdString
        {
            get
            {
                return _key + _thesholdString;
            }
        }

        public string GrayScaleString
        {
            get
            {
                return _key + _grayScaleString;
            }
        }

        public string ColorClipTex
        {
            get
            {
                return _colorClipTex;
            }
        }
    }

    /// <summary>
    /// 頭髮參數
    /// </summary>
    public class HairInfo : InfoBase
    {
        public HairInfo() : base("_Hair")
        {
        }

    }

    /// <summary>
    /// 眼睛參數
    /// </summary>
    public class EyeInfo : InfoBase
    { 
        public EyeInfo() : base("_Eye")
        {
        }
    }

    /// <summary>
    /// 眉毛參數
    /// </summary>
    public class EyeBrowInfo : InfoBase
    {
        public EyeBrowInfo() : base("_EyeBrow")
        {
        }
    }
    #endregion

    /// <summary>
    /// 輸入的參數結構體
    /// </summary>
    private InfoBase[] _infoStruct = new InfoBase[]
    {
            new HairInfo(),
            new EyeInfo(),
            new EyeBrowInfo()


    };
    #endregion

    private void Awake()
    {
    }

    /// <summary>
    /// Destroys the cloned copy that LoadData made for this component. The raw material reference
    /// is only cleared, and that asset is not destroyed.
    /// </summary>
    private void OnDestroy()
    {
        if (_material != null)
        {
            Destroy(_material);
        }
        _material = null;
        _rawMaterial = null;
    }

    /// <summary>
    /// 初始化，如果沒有給予參數則讀取預設值
    /// </summary>
    public override void Initial(PCShaderInfoSetting.SettingValues[] values)
    {
        // base.Initial runs LoadData first, so _material and SettingCur are set before any
        // writing. values is read by the same index as _infoStruct (0 hair, 1 eye, 2 eyebrow) and
        // must have at least three entries. A null entry leaves that part's properties unchanged.
        base.Initial(values);
        for (int i = 0; i < _infoStruct.Length; i++)
        {
            var t_struct = _infoStruct[i];
            var t_result = values[i];
            if (values[i] != null)
            {
                _material.SetColor(t_struct.ColorString, t_result.MainColor);
                _material.SetColor(t_struct.DarkColorString, t_result.DarkColor);
                _material.SetFloat(t_struct.GrayScaleString, t_result.GrayScaleLevel);
                _material.SetFloat(t_struct.ThesholdString, t_result.Threshold);
                // Only the hair entry writes the shared, unprefixed highlight properties, so the
                // eye and eyebrow highlight values in a SettingValues are not applied.
                if (i == 0)
                {
                    _material.SetFloat(t_struct.HighLightThresholdString, t_result.HighLightThres);
                    _material.SetFloat(t_struct.HighLightValueString, t_result.HighLightValue);
                    _material.SetColor(t_struct.HighLightColorString, t_result.LightColor);
                }
            }
        }
    }



    /// <summary>
    /// 保存目前色碼
    /// </summary>
    public override void Save(PCShaderInfoSetting.SettingValues[] value)
    {
    }

    /// <summary>
    /// SaveHair, SaveEye and SaveEyeBrow snapshot the current material values for slots 0, 1 and 2.
    /// </summary>
    public PCShaderInfoSetting.SettingValues SaveHair()
    {
        return GetResult(0);
    }

    public PCShaderInfoSetting.SettingValues SaveEye()
    {
        return GetResult(1);
    }
    public PCShaderInfoSetting.SettingValues SaveEyeBrow()
    {
        return GetResult(2);
    }

    private PCShaderInfoSetting.SettingValues GetResult(int id)
    {
        // Reads back from the live material, so the result reflects whatever was last written to
        // it. The three highlight fields come from the same unprefixed properties for every slot,
        // so eye and eyebrow results carry the hair highlight settings.
        var _InfoBase = _infoStruct[id];
        return new PCShaderInfoSetting.SettingValues()
        {
            MainColor = _material.GetColor(_InfoBase.ColorString),
            DarkColor = _material.GetColor(_InfoBase.DarkColorString),
            Threshold = _material.GetFloat(_InfoBase.ThesholdString),
            GrayScaleLevel = _material.GetFloat(_InfoBase.GrayScaleString),
            HighLightValue = _material.GetFloat(_InfoBase.HighLightValueString),
            HighLightThres = _material.GetFloat(_InfoBase.HighLightThresholdString),
            LightColor = _material.GetColor(_InfoBase.HighLightColorString)
        };
    }
    #region 設定用
    /// <summary>
    /// Goes through Initial, so each Load also reruns LoadData, which reloads SettingCur and may
    /// change FocusCharacter from the parent name.
    /// </summary>
    public override void Load(PCShaderInfoSetting.SettingValues[] values)
    {
        Initial(values);
    }

    public void Load(string hairID, string eyeID, string eyebrowID)
    {
        PCShaderInfoSetting.SettingValues[] pauload = new PCShaderInfoSetting.SettingValues[3];
        // Null or empty IDs fall back to entry 0. Other IDs go through int.Parse, which throws on
        // non-numeric text, and an index past the end of a list throws. Example: hairID "3" picks
        // HairColorValues[3]. SettingCur must already be set by an earlier LoadData.
        pauload[0] = SettingCur.HairColorValues[string.IsNullOrEmpty(hairID) ? 0 : int.Parse(hairID)];
        pauload[1] = SettingCur.EyeColorValues[string.IsNullOrEmpty(eyeID) ? 0 : int.Parse(eyeID)];
        pauload[2] = SettingCur.EyeBrowColorValues[string.IsNullOrEmpty(eyebrowID) ? 0 : int.Parse(eyebrowID)];
        Load(pauload);
    }

    public void Load(int hairID, int eyeID, int eyebrowID)
    {
        PCShaderInfoSetting.SettingValues[] pauload = new PCShaderInfoSetting.SettingValues[3];
        // Works like the string overload but indexes directly, with no fallback for missing IDs.
        pauload[0] = SettingCur.HairColorValues[hairID];
        pauload[1] = SettingCur.EyeColorValues[eyeID];
        pauload[2] = SettingCur.EyeBrowColorValues[eyebrowID];
        Load(pauload);
    }

    ///<summary>
    /// 設定遮罩貼圖
    /// </summary> 
    public void SetClipTex()
    {
        //遮罩參數傳遞
        if (Mask)
        {
            // Uses the same property name as InfoBase.ColorClipTex. Nothing is written while Mask
            // is unset, so the material keeps its previous clip texture.
            _material.SetTexture("_ColorClipTex", Mask);
        }
    }
    #endregion

    public static void InitialChara(ref Image target, ref Object data)
    {
        // A null asset returns without touching the Image.
        if (data == null)
        {
            return;
        }
        bool IsChara = false;
        string FlieName = data.name;
        char spliter = '_';
        // This is a substring test: any name containing boy or girl takes the character path.
        // Other assets are shown as plain sprites with the material cleared. The (Sprite) casts
        // throw if data is not a Sprite.
        if (FlieName.Contains("boy") || FlieName.Contains("girl"))
        {
            IsChara = true;
        }
        else
        {
            if (data != null)
            {
                target.sprite = (Sprite)data;
            }
            else
            {
                target.sprite = null;
            }
        }
        if (!IsChara)
        {
            target.material = null;
        }
        else
        {
            string[] InfoCharaString = FlieName.Split(spliter);
            // Example: an asset named "boy_01_face" yields "boy_01". The name needs at least two
            // underscore-separated tokens, and Enum.Parse throws for a name that is not a
            // PCCharacter member.
            PCCharacter pCCharacterInfo = (PCCharacter)System.Enum.Parse(typeof(PCCharacter), InfoCharaString[0] + spliter + InfoCharaString[1]);

            // Reuses an existing component, so its cloned material is kept across calls.
            PCShaderInfo pc = target.gameObject.GetComponent<PCShaderInfo>();
            if (pc == null)
            {
                pc = target.gameObject.AddComponent<PCShaderInfo>();
            }

            // LoadData replaces this value with one parsed from the parent object's name, if it has one.
            pc.FocusCharacter = pCCharacterInfo;
            pc.LoadData();
            pc.HasCharacterLoad = true;


            if (data != null)
            {
                target.sprite = (Sprite)data;
            }
            else
            {
                target.sprite = null;
            }
        }
    }

}
