/*
 * Relays two events to subscribed handlers. Each public method invokes its matching Action only
 * when it is non-null, so an event with no subscriber does nothing.
 */
using System;
using UnityEngine;


public class ItemUIAnimEvents : MonoBehaviour
{
    public Action OnUnLockOpenOpenSellItemAction;
    public Action OnUnLockOpenCloseUnLockItemAction;

    public void OnUnLockOpenOpenSellItem()
    {
        if(OnUnLockOpenOpenSellItemAction != null)
        {
            OnUnLockOpenOpenSellItemAction();
        }
    }
    public void OnUnLockOpenCloseUnLockItem()
    {
        if (OnUnLockOpenCloseUnLockItemAction != null)
        {
            OnUnLockOpenCloseUnLockItemAction();
        }
    }
}
