/*
 * Builds one row of the team level unlock list: a level label, a background and text colour
 * showing whether the level is reached, and a body that lists each unlock and then the conditions
 * some unlocks require. Setup first numbers the distinct conditions, then writes each unlock line
 * with its condition mark, then adds a condition section that repeats those marks. Display strings
 * come from the UI config text tables, and GetDataStr turns each unlock's data into the name that
 * fills its text template.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using ValriZo;
using VeldaNo;
using System;
using System.Collections.Generic;

public class TeamLevelUIObj : MonoBehaviour
{
    /// <summary>
    /// These static readonly values are set once in the static constructor at the end of the class.
    /// </summary>
    private static readonly Color _lvTextColor_Valid;
    private static readonly Color _lvTextColor_Invalid;
    /// <summary>
    /// Maps unlock types to the config table holding their display names, and types not listed fall
    /// through to the other branches of GetDataStr.
    /// </summary>
    private static readonly Dictionary<TeamLevelUnlockData.UnlockType, UIConfigType> _typeMap;

    // --------------------------------------------------------------------------------

    [SerializeField] private VariableImage _bg;
    [SerializeField] private Text _lv;
    [SerializeField] private Text _content;

    // --------------------------------------------------------------------------------

    public void Setup(bool isValid, int level, TeamLevelUnlockData targetData)
    {
        _lv.text = ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.TeamConfig, "common_3") + level;

        if (isValid)
        {
            // Sprite index 0 is used for reached levels and index 1 for levels not yet reached.
            _bg.ChangeSprite(0);
            _lv.color = _lvTextColor_Valid;
        }
        else
        {
            _bg.ChangeSprite(1);
            _lv.color = _lvTextColor_Invalid;
        }

        #region 篩選條件

        // Each distinct pair of condition and parameter gets a mark counted from 1 in the order
        // first seen, so entries (A,3), (B,1), (A,3) get "1", "2", and the third reuses "1".
        // getCondition looks a mark up by pair, and showCondition keeps the pairs in order for the
        // condition section.
        Dictionary<TeamLevelUnlockData.UnlockCondition, Dictionary<int, string>> getCondition = new Dictionary<TeamLevelUnlockData.UnlockCondition, Dictionary<int, string>>();
        List<Tuple<TeamLevelUnlockData.UnlockCondition, int, string>> showCondition = new List<Tuple<TeamLevelUnlockData.UnlockCondition, int, string>>();

        foreach (TeamLevelUnlockData.UnlockData unlock in targetData.UnlocContent)
        {
            if (unlock.Condition == TeamLevelUnlockData.UnlockCondition.None)
            {
                continue;
            }

            Dictionary<int, string> getParam;
            if (getCondition.TryGetValue(unlock.Condition, out getParam) == false)
            {
                getParam = new Dictionary<int, string>();
                getCondition.Add(unlock.Condition, getParam);
            }

            if (getParam.ContainsKey(unlock.ConditionParam)) {
                continue;
            }
            getParam.Add(unlock.ConditionParam, (showCondition.Count + 1).ToString());
            showCondition.Add(new Tuple<TeamLevelUnlockData.UnlockCondition, int, string>(unlock.Condition, unlock.ConditionParam, (showCondition.Count + 1).ToString()));
        }
        #endregion

        #region 內文
        StringBuilder concatStr = new StringBuilder();

        UIConfigMgr uiConfig = ISingleton<UIConfigMgr>.Inst;
        BaseTextConfigHandler teamConfig = uiConfig.TeamConfig;

        string conditionMark = string.Empty;
        bool openListUnlockUI = false;
        foreach (TeamLevelUnlockData.UnlockData unlock in targetData.UnlocContent)
        {
            if (concatStr.Length > 0)
            {
                concatStr.AppendLine();
            }

            // 當前未達成的條件要顯示灰色
            if (unlock.Condition != TeamLevelUnlockData.UnlockCondition.None)
            {
                // Only ChallengeCar or ChallengeStage unlocks whose data is in the team's matching
                // list count as met, and every other conditional unlock is wrapped in grey rich
                // text.
                openListUnlockUI = (unlock.Type == TeamLevelUnlockData.UnlockType.ChallengeCar && ISingleton<DataMgr>.Inst.MyTeam.ChallengeCar.Contains(unlock.Data as string)
                    || unlock.Type == TeamLevelUnlockData.UnlockType.ChallengeStage && ISingleton<DataMgr>.Inst.MyTeam.ChallengeStage.Contains(unlock.Data as string));
                if (openListUnlockUI == false)
                {
                    concatStr.Append("<color=grey>");
                }
            }

            // The template key is "unlock_" followed by the numeric unlock type, and its first
            // placeholder receives the converted data.
            concatStr.Append(string.Format(teamConfig.GetText("unlock_" + ((int)unlock.Type).ToString()), GetDataStr(uiConfig, unlock.Type, unlock.Data)));

            if (unlock.Condition != TeamLevelUnlockData.UnlockCondition.None)
            {
                // 當前未達成的條件要顯示灰色
                if (openListUnlockUI == false)
                {
                    concatStr.Append("</color>");
                }

                // With only one distinct condition the mark stays empty, so no number appears
                // beside it.
                if (showCondition.Count > 1)
                {
                    conditionMark = getCondition[unlock.Condition][unlock.ConditionParam];
                }
                concatStr.Append(string.Format(teamConfig.GetText("cond_mark"), conditionMark));
            }
        }

        // 顯示條件
        if (showCondition.Count > 0)
        {
            concatStr.AppendLine();
            concatStr.Append(teamConfig.GetText("cond_title"));

            conditionMark = string.Empty;
            foreach (Tuple<TeamLevelUnlockData.UnlockCondition, int, string> condition in showCondition)
            {
                concatStr.AppendLine();

                if (showCondition.Count > 1)
                {
                    conditionMark = condition.Item3;
                }
                // Each condition line gets its mark and the condition's text from the config
                // lookup.
                concatStr.Append(string.Format(teamConfig.GetText("cond_content"), conditionMark, uiConfig.GetText_TeamChallengeUnlockCondition(condition.Item1, condition.Item2)));
            }
        }

        _content.text = concatStr.ToString();
        #endregion
    }

    // --------------------------------------------------------------------------------

    private object GetDataStr(UIConfigMgr uiConfigMgr, TeamLevelUnlockData.UnlockType type, object data)
    {
        UIConfigType configType;
        if (_typeMap.TryGetValue(type, out configType))
        {
            return uiConfigMgr.GetText(configType, data as string);
        }
        else if (type == TeamLevelUnlockData.UnlockType.ChallengeStage)
        {
            return uiConfigMgr.StageConfig.GetUIInfo(data as string).Track;
        }

        return data;
    }

    // --------------------------------------------------------------------------------

    static TeamLevelUIObj()
    {
        // Valid levels use RGB 22, 165, 255, scaled to the 0 to 1 range that Color expects.
        _lvTextColor_Valid = new Color(22f / 255f, 165f / 255f, 1);
        _lvTextColor_Invalid = Color.gray;

        Dictionary<TeamLevelUnlockData.UnlockType, UIConfigType> map = new Dictionary<TeamLevelUnlockData.UnlockType, UIConfigType>();
        map.Add(TeamLevelUnlockData.UnlockType.LicensePlate, UIConfigType.LicensePlateConfig);
        map.Add(TeamLevelUnlockData.UnlockType.PhotoFrame, UIConfigType.PhotoFrameConfig);
        map.Add(TeamLevelUnlockData.UnlockType.Paint, UIConfigType.PaintConfig);
        map.Add(TeamLevelUnlockData.UnlockType.Sticker, UIConfigType.StickerConfig);
        map.Add(TeamLevelUnlockData.UnlockType.Wheel, UIConfigType.WheelConfig);
        map.Add(TeamLevelUnlockData.UnlockType.LEDPattern, UIConfigType.LEDPatternConfig);
        map.Add(TeamLevelUnlockData.UnlockType.Title, UIConfigType.TitleConfig);
        // ChallengeCar and Automotive share the car config table.
        map.Add(TeamLevelUnlockData.UnlockType.ChallengeCar, UIConfigType.CarUIConfig);
        map.Add(TeamLevelUnlockData.UnlockType.Automotive, UIConfigType.CarUIConfig);
        _typeMap = map;
    }
}
