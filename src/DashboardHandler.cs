/*
 * Shows a dashboard overlay made of four images: speedometer and tachometer skins passed in as
 * sprites, plus a tachometer style face and pointer looked up by item id in TachometerStyleConfig.
 * Show activates Root and then adds a sorting Canvas to it, placed with the serialized Pos, Size
 * and Scale. A null sprite hides its image, and Clean clears and hides all four images.
 */
using UnityEngine;
using UnityEngine.UI;
using ValriZo;
using VeldaNo;

public class DashboardHandler : MonoBehaviour
{
    [SerializeField]
    GameObject Root;
    [SerializeField]
    Image speedometerSkinImg;
    [SerializeField]
    Image tachometerSkinImg;
    [SerializeField]
    Image tachometerStyleSkinImg;
    [SerializeField]
    Image tachometerStylePointerImg;

    Canvas canvas;

    [SerializeField]
    Vector2 Pos;
    [SerializeField]
    Vector2 Size;
    [SerializeField]
    Vector3 Scale;

    /// <summary>
    /// Item id the two style setters use when they are passed an empty id.
    /// </summary>
    public const string DefaultTachometerStyle = "Default_TachometerStyle_gtr";
    /// <summary>
    /// Second key passed to GetResource: this one selects the style face, and PointerImageName
    /// selects the pointer.
    /// </summary>
    public const string BigImageName = "_Big";
    public const string PointerImageName = "_Big_Pointer";

    private void SetCanvas()
    {
        // The Canvas is added once and then reused, so a change to Pos, Size or Scale after the
        // first Show is not applied.
        if (canvas == null)
        {
            canvas = Root.AddComponent<Canvas>();
            // overrideSorting lets sortingOrder 8 apply to this overlay itself rather than the
            // order it inherits from a parent canvas.
            canvas.overrideSorting = true;
            canvas.sortingOrder = 8;
            canvas.transform.localPosition = new Vector3(Pos.x, Pos.y, 0);
            canvas.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector3(Size.x, Size.y, 0);
            canvas.transform.localScale = new Vector3(Scale.x, Scale.y, Scale.z);
        }
    }

    public void Show(bool active = true)
    {
        Root.SetActive(active);
        SetCanvas();
    }

    public void Clean()
    {
        speedometerSkinImg.sprite = null;
        speedometerSkinImg.enabled = false;
        tachometerSkinImg.sprite = null;
        tachometerSkinImg.enabled = false;
        tachometerStyleSkinImg.sprite = null;
        tachometerStyleSkinImg.enabled = false;
        tachometerStylePointerImg.sprite = null;
        tachometerStylePointerImg.enabled = false;
    }

    public void SetSpeedometerSkin(Sprite sprite)
    {
        if (sprite == null)
            speedometerSkinImg.enabled = false;
        else
        {
            speedometerSkinImg.enabled = true;
            speedometerSkinImg.sprite = sprite;
        }
    }

    public void SetTachometerSkin(Sprite sprite)
    {
        if (sprite == null)
            tachometerSkinImg.enabled = false;
        else
        {
            tachometerSkinImg.enabled = true;
            tachometerSkinImg.sprite = sprite;
        }
    }


    public void SetTachometerStyleSkin(string itemId)
    {
        // Only string.Empty falls back to the default style; a null id is passed to GetResource
        // unchanged.
        if (itemId == string.Empty)
            itemId = DefaultTachometerStyle;

        Sprite sprite = ISingleton<UIConfigMgr>.Inst.TachometerStyleConfig.GetResource<Sprite>(itemId, BigImageName);

        if (sprite == null)
        {
            tachometerStyleSkinImg.enabled = false;
        }
        else
        {
            tachometerStyleSkinImg.enabled = true;
            tachometerStyleSkinImg.sprite = sprite;
        }
    }

    public void SetTachometerStylePointer(string itemId)
    {
        if (itemId == string.Empty)
            itemId = DefaultTachometerStyle;

        Sprite sprite = ISingleton<UIConfigMgr>.Inst.TachometerStyleConfig.GetResource<Sprite>(itemId, PointerImageName);

        if (sprite == null)
            tachometerStylePointerImg.enabled = false;
        else
        {
            tachometerStylePointerImg.enabled = true;
            tachometerStylePointerImg.sprite = sprite;
        }
    }
}
