/*
 * Wraps a UIConfig asset from the Config category and answers UI lookups from its tables: team
 * logo colours, button text outline colours, team logo unlock levels and the clip played after a
 * store purchase. Init loads the asset at most once; until it succeeds, the colour and clip
 * getters return null or built-in defaults, while GetTeamLogoLockLv reads Config directly and
 * needs a loaded asset.
 */
using UnityEngine;
using VeldaNo;

namespace VeldaNo
{
    public class UIConfigHandler
    {
        /// <summary>
        /// 檔案是否已載入，只載入一次設定檔
        /// </summary>
        private bool IsLoad = false;
        /// <summary>
        /// UI設定檔
        /// </summary>
        private UIConfig Config;
        public UIConfigHandler()
        {
        }

        /// <summary>
        /// 初始化設定檔
        /// </summary>
        public void Init()
        {
            if (this.IsLoad)
            {
                return;
            }

            this.Config = AssetLoader.Load<UIConfig>(ResCategory.Config.ToString(), "UIConfig", "." + ResType.asset);
            // Unity's object truthiness decides success, so a failed load leaves IsLoad false and
            // the next Init retries.
            if (this.Config)
            {
                this.IsLoad = true;
            }
        }

        /// <summary>
        /// 取得隊徽分類顏色
        /// </summary>
        /// <param name="colorState"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public TeamLogoStruct.ColorStruct GetTeamLogoColor(TeamLogoStruct.ColorState colorState, int key)
        {
            if (this.Config == null)
            {
                return null;
            }

            TeamLogoStruct.ColorStruct colorStruct = null;
            switch (colorState)
            {
                case TeamLogoStruct.ColorState.Gradient:
                    // key must index ColorDatas; negative or too large keys return null instead of
                    // throwing.
                    if (key >= this.Config.TeamLogoColorGradientTables.ColorDatas.Count || key < 0)
                    {
                        return null;
                    }

                    // A gradient entry supplies both colours of the struct.
                    colorStruct = new TeamLogoStruct.ColorStruct(this.Config.TeamLogoColorGradientTables.ColorDatas[key].Color0,
                        this.Config.TeamLogoColorGradientTables.ColorDatas[key].Color1);
                    break;
                case TeamLogoStruct.ColorState.Single:
                    if (key >= this.Config.TeamLogoColorSingleTables.ColorDatas.Count || key < 0)
                    {
                        return null;
                    }
                    // A single-colour entry is paired with white as the second colour.
                    colorStruct = new TeamLogoStruct.ColorStruct(this.Config.TeamLogoColorSingleTables.ColorDatas[key],
                        Color.white);
                    break;
            }

            // Any other ColorState leaves colorStruct null.
            return colorStruct;
        }
     
        /// <summary>
        /// 取得按鈕的文字外框色
        /// </summary>
        /// <param name="bgColor"></param>
        /// <returns></returns>
        public Color GetBtnTextOutlineColor(BtnBGColor bgColor)
        {
            if (this.Config == null)
            {
                // Without a loaded config, four BtnBGColor values get fixed colours, all with the
                // same alpha, and any other value gets white.
                if (bgColor == BtnBGColor.DarkC)
                {
                    return new Color(0.08877714f, 0.3301887f, 0.3239987f, 0.5019608f);
                }
                else if (bgColor == BtnBGColor.Red)
                {
                    return new Color(0.3867925f, 0.5473468f, 0.1656037f, 0.5019608f);
                }
                else if (bgColor == BtnBGColor.Blue)
                {
                    return new Color(0.1119616f, 0.3605757f, 0.6415094f, 0.5019608f);
                }
                else if (bgColor == BtnBGColor.Grey)
                {
                    return new Color(0.3962264f, 0.3962264f, 0.3962264f, 0.5019608f);
                }

                return Color.white;
            }

            // With a config, the enum's integer value indexes BtnTextOutlineColor directly, so the
            // array needs an entry for every value used.
            return this.Config.BtnTextOutlineColor[(int)bgColor];
        }

        /// <summary>
        /// 獲得隊徽鎖的等級
        /// </summary>
        /// <param name="part"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public int GetTeamLogoLockLv(TeamLogoPart part, int index)
        {
            // -1 means no lock level was found, which is also the result for Special and for any
            // index not listed.
            int Lv = -1;
            switch (part)
            {
                case TeamLogoPart.Frame:
                    for (int i = 0; i < this.Config.TeamLogoLockConditionTables.FrameLockDatas.Count; ++i)
                    {
                        for (int j = 0; j < this.Config.TeamLogoLockConditionTables.FrameLockDatas[i].Id.Count; ++j)
                        {
                            if (index == this.Config.TeamLogoLockConditionTables.FrameLockDatas[i].Id[j])
                            {
                                Lv = this.Config.TeamLogoLockConditionTables.FrameLockDatas[i].Lv;
                                // break leaves only the inner loop; the outer loop keeps scanning,
                                // so when an index appears in several groups the last group's Lv
                                // wins. For example, groups {Lv 3, Id [1, 2]} and {Lv 5, Id [2]}
                                // give 5 for index 2 and 3 for index 1.
                                break;
                            }
                        }
                    }
                    break;
                case TeamLogoPart.Pattern:
                    for (int i = 0; i < this.Config.TeamLogoLockConditionTables.PatternLockDatas.Count; ++i)
                    {
                        for (int j = 0; j < this.Config.TeamLogoLockConditionTables.PatternLockDatas[i].Id.Count; ++j)
                        {
                            if (index == this.Config.TeamLogoLockConditionTables.PatternLockDatas[i].Id[j])
                            {
                                Lv = this.Config.TeamLogoLockConditionTables.PatternLockDatas[i].Lv;
                                break;
                            }
                        }
                    }
                    break;
                case TeamLogoPart.Trimming:
                    for (int i = 0; i < this.Config.TeamLogoLockConditionTables.TrimmingLockDatas.Count; ++i)
                    {
                        for (int j = 0; j < this.Config.TeamLogoLockConditionTables.TrimmingLockDatas[i].Id.Count; ++j)
                        {
                            if (index == this.Config.TeamLogoLockConditionTables.TrimmingLockDatas[i].Id[j])
                            {
                                Lv = this.Config.TeamLogoLockConditionTables.TrimmingLockDatas[i].Lv;
                                break;
                            }
                        }
                    }
                    break;
                case TeamLogoPart.Special:
                    break;
            }


            return Lv;
        }

        /// <summary>
        /// 取得商店購買後音效的特效
        /// </summary>
        /// <returns></returns>
        public AudioClip GetStoreCDClip(string id)
        {
            AudioClip audioClip = null;
            if (this.Config == null)
            {
                return null;
            }

            // Every entry is checked, so with duplicate ids the last match wins; no match returns
            // null.
            for (int i = 0; i < this.Config.StoreCDTables.Count; ++i)
            {
                if(this.Config.StoreCDTables[i].Id == id)
                {
                    audioClip = this.Config.StoreCDTables[i].AudioClip;
                }
                
            }

            return audioClip;
        }
    }
}
