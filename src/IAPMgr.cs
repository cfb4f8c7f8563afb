/*
 * Wraps one StoreSystem, created in Start, and re-raises its init and purchase callbacks as this
 * object's OnInit and OnBuyFinished events. The expected order is GetPayData, whose store callback
 * runs Init, and then Buy. Start must have run first, because GetPayData, Init and Buy all go
 * through store. Both payment requests pass the fixed selectpatType.
 */
using System;
using UnityEngine;
using MiniJSON;
using Ark;
using ValriZo;

/// <summary>
/// 在物件上掛了storesystem後由這介面管理
/// 建議把這物件做成gameobject直接放在hierarchy裡
/// </summary>
public class IAPMgr : ValriZo.ISingletonMonoDynamic<IAPMgr> {

    public event System.Action OnInit;
    public event System.Action<bool, IAPStatus> OnBuyFinished;
    /// <summary>
    /// 金流選擇(3.0APP固定金流類型)
    /// </summary>
    private const string selectpatType = "TwPay";
    private StoreSystem store;
    public bool IsInit
    {
        get;
        private set;
    }

    public bool InBuyProcess
    {
        get;
        private set;
    }
    void Start()
    {
        IsInit = false;
        store = new StoreSystem();
        store.OnGetPayData += Store_OnGetPayData;
        store.OnInit += Store_OnInit;
        store.OnBuyFinished += Store_OnBuyFinished;
    }
    public void GetPayData()
    {
        ArkDebug.Log("GetPayData:TwPay");
        //行动支付 selectpat 
        const bool isEOpen = true;
        store.GetPayData(ValriZo.ISingleton<VeldaNo.LobbyClient>.Inst.LandeTo, selectpatType, isEOpen);
    }
    /// <summary>
    /// Marks IsInit and raises OnInit right after store.Init, without waiting for the store's own
    /// init callback, which is wired to the same handler.
    /// </summary>
    public void Init()
    {
        ArkDebug.Log("IAP_Init");
        store.Init(StoreSystem.PayForm.Mobile);
        Store_OnInit();
    }
    private void Store_OnGetPayData()
    {
        ArkDebug.Log("IAP_Init");
        Init();
    }

    private void Store_OnInit()
    {
        ArkDebug.Log("init cb");
        IsInit = true;
        if (OnInit != null)
            OnInit();
    }

    public void Buy(string productId)
    {
        // InBuyProcess stays true until the store reports a result through Store_OnBuyFinished.
        InBuyProcess = true;
        store.StartBuying(productId,selectpatType);
    }

  

    void Store_OnBuyFinished(bool success, IAPStatus status)
    {
        InBuyProcess = false;
        if (OnBuyFinished != null)
            OnBuyFinished(success, status);
    }
}
