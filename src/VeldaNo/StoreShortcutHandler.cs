/*
 * Records which store item a caller wants to reach and opens the store screen that sells that
 * item's type, through the ArkUIMgr singleton. SwithchBackFrom stores where the player came from
 * (origin type and product) and sets the back flag, then hands off to Switch. Switch saves the
 * target type, item and owner, marks a switch as in progress, then picks a screen from the item
 * type. For appearance and part items tied to an owner car, it first checks the player's cars by
 * model name; if that car is not owned, it shows a confirm popup that leads to the car store
 * instead.
 */
using System.Linq;
using ValriZo;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using System;

namespace VeldaNo
{
    /// <summary>
    /// 選完車後用來決定要去哪個物件商店切換
    /// </summary>
    public class StoreShortcutHandler
    {
        /// <summary>
        /// Set on every Switch call, so it always holds the most recent request, whether or not a
        /// screen was opened for it.
        /// </summary>
        public ItemType TargetType { get; private set; }
        public string ItemID { get; private set; }
        public string ItemOwner { get; private set; }
        /// <summary>
        /// Switch sets this to true before dispatching, and only the default branch sets it back to
        /// false. VictoryIntro and Secretary open nothing but still leave it true.
        /// </summary>
        public bool IsSwitching = false;
        /// <summary>
        /// ProductProfile and FromType are assigned only by SwithchBackFrom, so a plain Switch call
        /// leaves the values from an earlier back-switch in place.
        /// </summary>
        public ProductProfile ProductProfile;
        public ItemType FromType;
        /// <summary>
        /// This class only ever sets this flag to true.
        /// </summary>
        public bool IsNeedBackFromSwitching = false;

        /// <summary>
        /// Stores the return state before calling Switch. The default empty ownerID counts as "no
        /// owner", so the target store opens without the owned-car check.
        /// </summary>
        public void SwithchBackFrom(ItemType type, ItemType fromType, ProductProfile productProfile, string itemID, string ownerID = "")
        {
            IsNeedBackFromSwitching = true;
            FromType = fromType;
            ProductProfile = productProfile;
            Switch(type, itemID, ownerID);
        }

        /// <summary>
        /// Stores the request, then opens one screen per type group. Most branches pass CurUIName,
        /// the screen showing now, as the screen to go back to.
        /// </summary>
        public void Switch(ItemType type, string itemID, string ownerID)
        {
            TargetType = type;
            ItemID = itemID;
            ItemOwner = ownerID;
            IsSwitching = true;
            switch (type)
            {
                case ItemType.Car:
                    //有全面開放轉車，不用做任何條件檢查
                    ISingletonMono<ArkUIMgr>.Inst.Show(UI.CarStoreNew, ISingletonMono<ArkUIMgr>.Inst.CurUIName, true);
                    break;
                case ItemType.Paint:
                case ItemType.Pattern:
                case ItemType.Sticker:
                case ItemType.Windshield:
                    // A null or empty owner skips the check and opens the appearance store
                    // directly. Otherwise the owner must exactly match the ModelName of one of the
                    // player's cars. For example, owner "A" with cars ["A","B"] opens the store;
                    // with only ["B"] it shows the popup.
                    if (!string.IsNullOrEmpty(ItemOwner))
                    {
                        // Rebuilds the model-name array from the player's car list on every call,
                        // so it reflects cars bought since the last switch.
                        var ownedCar = ISingleton<DataMgr>.Inst.PlayerCarProfileList.Select(s => s.ModelName).ToArray();
                        if (ownedCar.Contains(ItemOwner))
                        {
                            ISingletonMono<ArkUIMgr>.Inst.Show(UI.CarOutwardStoreNew, ISingletonMono<ArkUIMgr>.Inst.CurUIName, true);
                        }
                        else
                        {
                            // The popup text comes from the local message config, keyed by the
                            // integer value of Buy_CarProductRequest as a string. Confirm opens
                            // the car store on top of the current UI, and the cancel button is
                            // given no callback here.
                            ISingletonMono<PopMsgUIHandler>.Inst.Show(
                                ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(((int)MsgIndex.Buy_CarProductRequest).ToString()),
                                canceltext: ISingleton<UIConfigMgr>.Inst.GetText_Cancel,
                                canceBtncolor: BtnBGColor.Red,
                                btnok: true,
                                btnoktext: ISingleton<UIConfigMgr>.Inst.GetText_Confirm,
                                btnokcolor: BtnBGColor.Green,
                                onOkClick: () => ISingletonMono<ArkUIMgr>.Inst.Show(UI.CarStoreNew, ISingletonMono<ArkUIMgr>.Inst.CurUIName, true),
                                isDimBG: true);
                        }
                    }
                    else
                    {
                        ISingletonMono<ArkUIMgr>.Inst.Show(UI.CarOutwardStoreNew, ISingletonMono<ArkUIMgr>.Inst.CurUIName, true);
                    }
                    break;
                case ItemType.HeadLight:
                case ItemType.TailLight:
                case ItemType.Wheel:
                case ItemType.Wing:
                case ItemType.LEDPattern:
                case ItemType.LEDColor:
                case ItemType.LicensePlate:
                case ItemType.Speedometer:
                case ItemType.Tachometer:
                case ItemType.TachometerStyle:
                    // Follows the same ownership rule as the appearance group, but an owned car
                    // opens the parts (outfit) store. An unowned car still points to the car
                    // store.
                    if (!string.IsNullOrEmpty(ItemOwner))
                    {
                        var ownedCar = ISingleton<DataMgr>.Inst.PlayerCarProfileList.Select(s => s.ModelName).ToArray();
                        if (ownedCar.Contains(ItemOwner))
                        {
                            ISingletonMono<ArkUIMgr>.Inst.Show(UI.CarOutfitStoreNew, ISingletonMono<ArkUIMgr>.Inst.CurUIName, true);
                        }
                        else
                        {
                            ISingletonMono<PopMsgUIHandler>.Inst.Show(
                                ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(((int)MsgIndex.Buy_CarProductRequest).ToString()),
                                canceltext: ISingleton<UIConfigMgr>.Inst.GetText_Cancel,
                                canceBtncolor: BtnBGColor.Red,
                                btnok: true,
                                btnoktext: ISingleton<UIConfigMgr>.Inst.GetText_Confirm,
                                btnokcolor: BtnBGColor.Green,
                                onOkClick: () => ISingletonMono<ArkUIMgr>.Inst.Show(UI.CarStoreNew, ISingletonMono<ArkUIMgr>.Inst.CurUIName, true),
                                isDimBG: true);
                        }
                    }
                    else
                    {
                        ISingletonMono<ArkUIMgr>.Inst.Show(UI.CarOutfitStoreNew, ISingletonMono<ArkUIMgr>.Inst.CurUIName, true);
                    }
                    break;
                // Consumable-style types go to the props store, with no owner check.
                case ItemType.VIP:
                case ItemType.Buff:
                case ItemType.Special:
                    ISingletonMono<ArkUIMgr>.Inst.Show(UI.PropsStore, ISingletonMono<ArkUIMgr>.Inst.CurUIName, true);
                    break;
                // Personal and cosmetic types go to the special store, with no owner check.
                case ItemType.Clothing:
                case ItemType.CDAlbum:
                case ItemType.PhotoFrame:
                case ItemType.VictoryPerformance:
                case ItemType.SecretarySkin:
                    ISingletonMono<ArkUIMgr>.Inst.Show(UI.SpecialStore, ISingletonMono<ArkUIMgr>.Inst.CurUIName, true);
                    break;
                // This case and Secretary break without showing anything, but IsSwitching stays
                // true.
                case ItemType.VictoryIntro:
                    break;
                case ItemType.Secretary:
                    break;
                case ItemType.Diamond:
                    ISingletonMono<ArkUIMgr>.Inst.Show(UI.DiamondStoreNew, ISingletonMono<ArkUIMgr>.Inst.CurUIName, true);
                    break;
                // Exchange types use ExchangeEntry as the back target rather than the current UI.
                // Car part and appearance exchanges open ExchangeStore, and the personal-item
                // exchanges below open ExchangeStoreProduct.
                case ItemType.Exchange_HeadLight:
                case ItemType.Exchange_TailLight:
                case ItemType.Exchange_Wheel:
                case ItemType.Exchange_Wing:
                case ItemType.Exchange_LEDPattern:
                case ItemType.Exchange_LEDColor:
                case ItemType.Exchange_LicensePlate:
                case ItemType.Exchange_Speedometer:
                case ItemType.Exchange_Tachometer:
                case ItemType.Exchange_TachometerStyle:
                case ItemType.Exchange_Paint:
                case ItemType.Exchange_Decal:
                case ItemType.Exchange_Sticker:
                case ItemType.Exchange_Glass:
                    ISingletonMono<ArkUIMgr>.Inst.Show(UI.ExchangeStore, UI.ExchangeEntry, true);
                    break;
                case ItemType.Exchange_Clothing:
                case ItemType.Exchange_CDAlbum:
                case ItemType.Exchange_PhotoFrame:
                case ItemType.Exchange_VictoryPerformance:
                case ItemType.Exchange_SecretarySkin:
                    ISingletonMono<ArkUIMgr>.Inst.Show(UI.ExchangeStoreProduct, UI.ExchangeEntry, true);
                    break;
                // Types not listed above open nothing, so the switch is marked as not in progress.
                default:
                    IsSwitching = false;
                    break;
            }
        }
    }
}
