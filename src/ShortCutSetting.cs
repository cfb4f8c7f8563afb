/*
 * Serializable group of toggles and choices whose constructor supplies the defaults.
 */
using System;
using UnityEngine;

[Serializable]
public class ShortCutSetting
{
    public bool     Enable;
    public int      Mode;
    public bool     Tuning;
    public int      Camera;
    public bool     CarSelect;
    public string   DefaultCar;
    public bool     UseGearType;
    public int      GearType;
    public bool     DriveAssist;
    public bool     TakePhoto;
    public bool     ShowPlayerPhotoFront;
    public bool     ShowPlayerPhotoBack;
    public int      FirstPersonHudStyleIdx;   //ランクPのキャラは1、ランクAからランクSのキャラは0

    /// <summary>
    /// Every bool starts true and DefaultCar starts empty. GearType and FirstPersonHudStyleIdx
    /// start at 0, while Mode and Camera start at 1.
    /// </summary>
    public ShortCutSetting()
    {
        //通常モード
        Enable               = true;
        Mode                 = 1;
        Tuning               = true;
        Camera               = 1;
        CarSelect            = true;
        DefaultCar           = string.Empty;
        UseGearType          = true;
        GearType             = 0;
        DriveAssist          = true;
        TakePhoto            = true;
        ShowPlayerPhotoFront = true;
        ShowPlayerPhotoBack  = true;
        FirstPersonHudStyleIdx = 0;
    }
}
