/*
 * Shifts the object's local position once, on its first enable during play, by the offset listed
 * for the current language; later enables leave the position alone.
 */
using System.Collections.Generic;
using UnityEngine;
using ValriZo;

/// <summary>
/// Pos is an offset added to the local position, not an absolute position.
/// </summary>
[System.Serializable]
public class LanguagePosSettingPack
{
    public string LanguageKey;
    public Vector3 Pos;
}

public class UI_MultiLangPosAdjust : MonoBehaviour
{
    private bool _hasAdjust = false;
    [SerializeField] private List<LanguagePosSettingPack> _posSettings;
    public void OnEnable()
    {
        if(Application.isPlaying)
        {
            Debug.Log("PrintOnEnable: script was enabled");
            if(_posSettings != null && _posSettings.Count > 0 && !_hasAdjust)
            {
                // Find returns the first matching entry. With no match nothing moves, yet
                // _hasAdjust is still set, so a later language switch is never applied.
                var setting = _posSettings.Find(x=>x.LanguageKey == LocalizationManager.Inst.CurrentLang);
                if(setting != null)
                {
                    transform.localPosition += setting.Pos;
                }
                _hasAdjust = true;
            }
        }
    }

    private void OnDisable()
    {
        Debug.Log("PrintOnDisable: script was disabled");
    }
}
