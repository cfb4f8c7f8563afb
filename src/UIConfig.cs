/*
 * Unity asset, created from the ScriptObj/UIConfig menu, that holds UI tables. These are team logo
 * single colors and two-color gradients, button text outline colors, level lock lists for logo
 * frames, patterns and trimmings, and store entries that pair an id with an audio clip. Each
 * constructor creates empty lists, so a new asset starts with non-null collections.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

[CreateAssetMenu(menuName = "ScriptObj/UIConfig", fileName = "UIConfig", order = 2)]
[Serializable]
public class UIConfig : ScriptableObject
{
    public TeamLogoColorSingleTable TeamLogoColorSingleTables;
    public TeamLogoColorGradientTable TeamLogoColorGradientTables;
    /// <summary>
    /// Not set in the constructor, unlike the other fields.
    /// </summary>
    public Color[] BtnTextOutlineColor;
    public TeamLogoLockCondition TeamLogoLockConditionTables;
    public List<StoreCDTable> StoreCDTables;

    public UIConfig()
    {
        TeamLogoColorSingleTables = new TeamLogoColorSingleTable();
        TeamLogoColorGradientTables = new TeamLogoColorGradientTable();
        TeamLogoLockConditionTables = new TeamLogoLockCondition();
        StoreCDTables = new List<StoreCDTable>();
    }
}

[Serializable]
public class TeamLogoColorSingleTable
{
    public List<Color32> ColorDatas;

    public TeamLogoColorSingleTable()
    {
        ColorDatas = new List<Color32>();
    }
}

[Serializable]
public class TeamLogoColorGradientTable
{
    public List<ColorGradientItem> ColorDatas;

    public TeamLogoColorGradientTable()
    {
        ColorDatas = new List<ColorGradientItem>();
    }
}

[Serializable]
public class ColorGradientItem
{
    public Color32 Color0;
    public Color32 Color1;

    /// <summary>
    /// No parameterless constructor; each item is built from its two colors.
    /// </summary>
    public ColorGradientItem(Color32 color0, Color32 color1)
    {
        Color0 = color0;
        Color1 = color1;
    }
}

[Serializable]
public class TeamLogoLockCondition
{
    public List<TeamLogoLock> FrameLockDatas;
    public List<TeamLogoLock> PatternLockDatas;
    public List<TeamLogoLock> TrimmingLockDatas;

    public TeamLogoLockCondition()
    {
        FrameLockDatas = new List<TeamLogoLock>();
        PatternLockDatas = new List<TeamLogoLock>();
        TrimmingLockDatas = new List<TeamLogoLock>();
    }
}

[Serializable]
public class TeamLogoLock
{
    /// <summary>
    /// Each entry groups a list of integer ids under one Lv value.
    /// </summary>
    public int Lv;
    public List<int> Id;

    public TeamLogoLock()
    {
        Id = new List<int>();
    }
}

[Serializable]
public class StoreCDTable
{
    public string Id;
    public AudioClip AudioClip;
}
