/*
 * Fills one gacha result card from a GachaResult and drives its show, replace and particle
 * animations. Set must run first: it stores the result in _targetData, which StartReplace and both
 * animation event handlers read later. Set and the static SetItemPic pull icons, names and text
 * from the UIConfigMgr singleton. SetItemPic and SetItemPicSize are public statics, so other code
 * can use them for picture and aspect ratio setup.
 */
using VeldaNo;
using UnityEngine;
using UnityEngine.UI;

public class GachaCardObj : MonoBehaviour
{
    [SerializeField] Animator _animator;

    [SerializeField] VariableImage _bg;
    [SerializeField] VariableImage _card;
    [SerializeField] VariableImage _bgShine;
    [SerializeField] Image _brand;
    [SerializeField] AspectRatioFitter _brandFitter;
    [SerializeField] Image _award;
    [SerializeField] Image _award_Back;
    [SerializeField] AspectRatioFitter _awardFitter;
    [SerializeField] Image _isNew;
    [SerializeField] Text _awardName;
    [SerializeField] VariableImage _replaceCurrencyIcon;
    [SerializeField] Text _replaceCount;

    [SerializeField] AnimEvent_ParticleCtrl _particleCtrl;
    [SerializeField] Sprite _ledColorPicBase;

    VeldaNo.GachaResult _targetData;

    public void Set(VeldaNo.GachaResult targetData)
    {
        var uiCfgMgr = ValriZo.ISingleton<UIConfigMgr>.Inst;

        _targetData = targetData;
        // The rarity value is used as the sprite index for the background, card and shine images,
        // so these sprite lists must follow the rarity order.
        _bg.ChangeSprite((int)_targetData.Rare, false);
        _card.ChangeSprite((int)_targetData.Rare, false);
        _bgShine.ChangeSprite((int)_targetData.Rare, false);

        // Brand
        if (string.IsNullOrEmpty(_targetData.Item.Owner) && _targetData.Item.ItemType != VeldaNo.ItemType.Car)
        {
            // The brand icon is hidden only for items that have no owner and are not cars.
            _brand.enabled = false;
        }
        else
        {
            _brand.enabled = true;
            // A car looks up its brand icon by its own ID, and any other item by its owner.
            var iconTarget = (_targetData.Item.ItemType == VeldaNo.ItemType.Car) ? _targetData.Item.ID : _targetData.Item.Owner;
            _brand.sprite = uiCfgMgr.CarUIConfig.GetIcon<Sprite>(iconTarget);

            // A missing icon keeps the previous aspect ratio; otherwise it is width over height,
            // so a 200 by 100 sprite gives 2.
            if (_brand.sprite != null)
                _brandFitter.aspectRatio = _brand.sprite.rect.width / _brand.sprite.rect.height;
        }

        // Award
        SetItemPic(_award, _award_Back, _awardFitter, _ledColorPicBase, _targetData.Item);

        var itemTypeStr = uiCfgMgr.ItemTypeTextConfig.GetText(((int)_targetData.Item.ItemType).ToString());
        var nameStr = GachaProbObj.GetItemNameStr(_targetData.Item);

        if (string.IsNullOrEmpty(itemTypeStr))
        {
            _awardName.text = nameStr;
        }
        else
        {
            // When the item type has text, it goes on its own line above the name.
            _awardName.text = itemTypeStr + "\n" + nameStr;
        }

        // New
        _isNew.enabled = _targetData.IsNew;
    }

    public void StartShowCard()
    {
        this.gameObject.SetActive(true);
        _animator.SetTrigger("Play_Card");
    }

    public bool StartReplace()
    {
        // A zero or negative count means there is no replacement, and the caller gets false so it
        // can skip the replacement wait.
        if (_targetData.ReplaceCount <= 0)
            return false;

        // The currency value minus one is the sprite index, so currency 1 uses sprite 0.
        _replaceCurrencyIcon.ChangeSprite((int)_targetData.ReplaceCurrency - 1, false);
        _replaceCount.text = _targetData.ReplaceCount.ToString();
        _animator.SetTrigger("Play_TurnDD");

        return true;
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// This is called from an animation event and plays the particles for this card's rarity, so
    /// Set must have run before it.
    /// </summary>
    public void AnimEvent_PlayEffect()
    {
        _particleCtrl.Anim_PlayParticle((byte)_targetData.Rare);
    }

    public void AnimEvent_StopEffect()
    {
        _particleCtrl.Anim_StopParticle((byte)_targetData.Rare);
    }


    /// <summary>
    /// Returns true when a sprite or a parsed color was applied, and false when neither was found;
    /// in that case the image is left white with no sprite. Colors are reset first so that a reused
    /// image does not keep an earlier tint, and the back image starts fully transparent.
    /// </summary>
    public static bool SetItemPic(Image award, Image award_Back, AspectRatioFitter awardFitter, Sprite ledColorPicBase, VeldaNo.ItemInfo item)
    {
        bool isRefreshSize = false;
        award.color = Color.white;
        award_Back.color = new Color(1, 1, 1, 0);

        if (item.ItemType == VeldaNo.ItemType.Car)
        {
            // Car pictures are loaded by a name built from the car ID, and true is returned even
            // if the load yields no sprite.
            award.sprite = AssetLoader.Load<Sprite>("Gacha", $"CarForGacha_{item.ID}", "." + ResType.png);
            isRefreshSize = true;
        }
        else
        {
            var uiCfgMgr = ValriZo.ISingleton<UIConfigMgr>.Inst;
            var cfg = uiCfgMgr.GetItemConfigHandler(item.ItemType);

            // 取圖片 Prefix + ID + Ext
            award.sprite = cfg.GetIcon<Sprite>(item.ID);
            // 沒有圖片，當字串取HEX
            if (award.sprite == null)
            {
                Color c = new Color();
                // The config's icon string is parsed as an HTML color. LED colors show the base
                // sprite over a back image tinted with that color, while other items tint the
                // front image itself.
                if (ColorUtility.TryParseHtmlString(cfg.GetIcon(item.ID), out c))
                {
                    if (item.ItemType == VeldaNo.ItemType.LEDColor)
                    {
                        award.sprite = ledColorPicBase;
                        award.color = Color.white;
                        award_Back.color = c;
                    }
                    else
                    {
                        award.color = c;
                    }

                    isRefreshSize = true;
                }
            }
            else
            {
                isRefreshSize = true;
            }
        }

        SetItemPicSize(award, awardFitter);

        return isRefreshSize;
    }

    public static void SetItemPicSize(Image award, AspectRatioFitter awardFitter)
    {
        // This uses the sprite's own width over height. With no sprite it falls back to the
        // parent's size, so a 300 by 150 parent gives 2.
        if (award.sprite != null)
        {
            awardFitter.aspectRatio = award.sprite.rect.width / award.sprite.rect.height;
        }
        else // 用 parent 原始比例放回
        {
            var originRatioSize = ((RectTransform)awardFitter.transform.parent).sizeDelta;
            awardFitter.aspectRatio = originRatioSize.x / originRatioSize.y;
        }
    }
}
