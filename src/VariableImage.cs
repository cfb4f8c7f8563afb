using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 可變化的圖片，內含一個 Sprite 陣列，用於更換不同的 Sprite 給指定的 Target
/// </summary>
public class VariableImage : MonoBehaviour {
    /// <summary>
    /// When empty, it falls back to the Image on this object the first time a sprite is set.
    /// </summary>
    [SerializeField] Image _target;
    [SerializeField] Sprite[] _spriteArray; // 存放各種 Sprite

    public enum SiriusSkin { NofreetitleSkin, FreetitleSkin }

    public Image Target {
        get { return _target; }
    }

    /// <summary>
    /// 替換所指定的 Sprite
    /// </summary>
    /// <param name="idx">_spriteArray 的 index</param>
    /// <param name="setNativeSize">改變後是否要依照圖片長寬設定 SetNativeSize</param>
    public void ChangeSprite(int idx, bool setNativeSize = false) {
        // An out-of-range index, including -1 from a failed name lookup, is ignored.
        if (idx < 0 || idx >= _spriteArray.Length) {
            return;
        }

        if (_target == null) {
            _target = GetComponent<Image>();
        }

        _target.sprite = _spriteArray[idx];
        if (setNativeSize) {
            _target.SetNativeSize();
        }
    }

    /// <summary>
    /// 依 sprite name 替換所指定的 Sprite
    /// </summary>
    /// <param name="spriteName">Sprite 的名稱</param>
    /// <param name="setNativeSize">改變後是否要依照圖片長寬設定 SetNativeSize</param>
    public void ChangeSprite(string spriteName, bool setNativeSize = false) {
        // A name with no match yields -1, which the index overload ignores.
        if (_spriteArray.Length > 0) {
            ChangeSprite(
                System.Array.FindIndex(_spriteArray, sp => sp.name == spriteName),
                setNativeSize);
        }
    }
}
