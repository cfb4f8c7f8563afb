/*
 * Drives the outfit list window for the car in SelectingCarId: a default slot plus a fixed row of
 * outfit slots, of which only as many are unlocked as the matching car profile has outfits. The
 * lambdas are built once in init; onAfterShow attaches them and onHideBefore detaches the same
 * instances. Turning a slot toggle on records SelectingOutfitIndex and enables both action
 * buttons. Set-to-current sends that index through CarSystem, shows a waiting overlay, and hides
 * the overlay when the response arrives.
 */
using UnityEngine;
using UnityEngine.UI;
using ValriZo;
using System.Collections.Generic;
using System.Linq;

namespace VeldaNo
{
    public class CarOutfitListUIHandler : MonoBehaviour
    {
        [SerializeField]
        WindowHandler window;
        [SerializeField]
        DefaultCarOutfitInfoUI defaultOutfit;
        [SerializeField]
        CarOutfitUI[] outfitBtns;
        [SerializeField]
        GameObject changingCarMask;
        [SerializeField]
        Button selectBtn;
        [SerializeField]
        Button setToCurrentBtn;
        [SerializeField]
        Button closeBtn;

        public string SelectingCarId;
        /// <summary>
        /// -1 means no slot is selected, and onShowBefore resets it to -1 on every show.
        /// </summary>
        public int SelectingOutfitIndex = -1;
        CarOutfitUI selectingOutfitBtn;

        UnityEngine.Events.UnityAction onSelectAction;
        UnityEngine.Events.UnityAction onSetToCurrentAction;
        UnityEngine.Events.UnityAction onCloseAction;

        CarOutfitIDProfile newDefaultOutfitData;
        public List<CarOutfitIDProfile> newOutfitListData;

        bool isDraging;
        CarSystem carSystem;
        /// <summary>
        /// Handle returned by WaitingUIHandler.Show; Hide needs it to close that same overlay.
        /// </summary>
        int waitingId;

        void Awake()
        {
            // Owned by this handler: created here and released with ClearAllCallback in OnDestroy.
            carSystem = new CarSystem();
        }

        void Start()
        {
            // init runs first so the delegates that onAfterShow attaches already exist.
            init();
            window.OnShowBefore += onShowBefore;
            window.OnAfterShow += onAfterShow;
            window.OnHideBefore += onHideBefore;
        }

        void OnDestroy()
        {
            window.OnShowBefore -= onShowBefore;
            window.OnAfterShow -= onAfterShow;
            window.OnHideBefore -= onHideBefore;

            carSystem.ClearAllCallback();
            carSystem = null;
        }

        void onShowBefore()
        {
            SelectingOutfitIndex = -1;
            // Both buttons stay disabled until a slot toggle turns on.
            setToCurrentBtn.interactable = false;
            selectBtn.interactable = false;
            updateUI();
        }

        void onAfterShow()
        {
            // These additions are undone only by onHideBefore, so each show must be paired with a
            // hide, or the handlers are added twice.
            selectBtn.onClick.AddListener(onSelectAction);
            setToCurrentBtn.onClick.AddListener(onSetToCurrentAction);
            closeBtn.onClick.AddListener(onCloseAction);
            defaultOutfit.OnPointerEnter += DefaultOutfit_OnPointerEnter;
            for (int i = 0; i < outfitBtns.Length; ++i)
            {
                outfitBtns[i].Toggle.onValueChanged.AddListener(outfitBtns[i].ToggleAction);
                outfitBtns[i].BtnUI.OnDragBegin += BtnUI_OnDragBegin;
                outfitBtns[i].BtnUI.OnDragEnd += BtnUI_OnDragEnd;
            }
        }

        void onHideBefore()
        {
            // Slot 0's ToggleGroup is used for all slots, so outfitBtns must not be empty.
            outfitBtns[0].Toggle.group.SetAllTogglesOff();
            selectBtn.onClick.RemoveListener(onSelectAction);
            setToCurrentBtn.onClick.RemoveListener(onSetToCurrentAction);
            closeBtn.onClick.RemoveListener(onCloseAction);
            defaultOutfit.OnPointerEnter -= DefaultOutfit_OnPointerEnter;
            for (int i = 0; i < outfitBtns.Length; ++i)
            {
                outfitBtns[i].Toggle.onValueChanged.RemoveListener(outfitBtns[i].ToggleAction);
                outfitBtns[i].BtnUI.OnDragBegin -= BtnUI_OnDragBegin;
                outfitBtns[i].BtnUI.OnDragEnd -= BtnUI_OnDragEnd;
            }
        }

        void init()
        {
            onCloseAction = () =>
            {
                ISingletonMono<ArkUIMgr>.Inst.BackPreUI();
            };

            onSelectAction = () =>
            {
                showOutfitSettingPage(SelectingOutfitIndex);
            };

            onSetToCurrentAction = () =>
            {
                setToCurrentBtn.interactable = false;
                waitingId = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show(
                            "設定造型改裝", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);

                // Subscribed for each request and unsubscribed inside the handler, so each
                // request's handler runs once.
                carSystem.OnUseCustomOutfitResponse += onUseCustomOutfitResponse;
                carSystem.SendUseCustomOutfit(SelectingOutfitIndex, SelectingCarId);
            };

            for (int i = 0; i < outfitBtns.Length; ++i)
            {
                // Per-iteration copy, so each lambda keeps its own slot number rather than the
                // loop variable's final value.
                int index = i;
                outfitBtns[i].ToggleAction = (isOn) =>
                {
                    // Turn-off events are ignored; when the group switches from one slot to
                    // another, the newly selected index is the one kept.
                    if (isOn)
                    {
                        SelectingOutfitIndex = index;
                        selectBtn.interactable = true;
                        setToCurrentBtn.interactable = true;
                    }
                };
            }
        }

        void showOutfitSettingPage(int index)
        {
            ISingletonMono<ArkUIMgr>.Inst.Show(UI.CarModify, UI.CarOutfitList, true);
        }

        void updateUI()
        {
            // Picks the first profile whose ModelName equals SelectingCarId; when none matches,
            // the slots keep their previous state.
            CarProfile carProfile = ISingleton<DataMgr>.Inst.PlayerCarProfileList.Where(w => w.ModelName == SelectingCarId).FirstOrDefault();

            if (carProfile != null)
            {
                newDefaultOutfitData = carProfile.DefaultOutfitIDProfile;
                newOutfitListData = carProfile.OutfitIDProfileList;

                defaultOutfit.RefreshUI("無");
                outfitBtns[0].Toggle.group.SetAllTogglesOff();
                for (int i = 0; i < outfitBtns.Length; ++i)
                {
                    outfitBtns[i].BtnUI.RefreshUI("造型" + (i + 1));
                    outfitBtns[i].BtnUI.Index = i;
                    // Example: a profile with 2 outfits and 5 slots leaves slots 0 and 1 unlocked
                    // and interactable, and slots 2 to 4 locked.
                    if (newOutfitListData.Count > i)
                    {
                        outfitBtns[i].BtnUI.OnDragBegin += BtnUI_OnDragBegin;
                        outfitBtns[i].BtnUI.SwitchLock(false);
                        outfitBtns[i].Toggle.interactable = true;
                    }
                    else
                    {
                        outfitBtns[i].BtnUI.SwitchLock(true);
                        outfitBtns[i].Toggle.interactable = false;
                    }
                }
            }
        }

        void DefaultOutfit_OnPointerEnter()
        {
            // Previews only during a drag that started on a slot: BtnUI_OnDragBegin sets the index
            // and disables selectBtn, and this check relies on both.
            if (isDraging && SelectingOutfitIndex != -1 && !selectBtn.interactable)
            {
                defaultOutfit.PreviewUI(outfitBtns[SelectingOutfitIndex].BtnUI.Name);
            }
        }

        /// <summary>
        /// Clears every slot toggle so the dragged slot is not also shown as a toggle selection;
        /// setToCurrentBtn keeps its current state.
        /// </summary>
        void BtnUI_OnDragBegin(int index)
        {
            outfitBtns[0].Toggle.group.SetAllTogglesOff();
            SelectingOutfitIndex = index;
            selectBtn.interactable = false;
            changingCarMask.SetActive(true);
            isDraging = true;
        }

        void BtnUI_OnDragEnd(int index)
        {
            changingCarMask.SetActive(false);
            isDraging = false;
        }

        /// <summary>
        /// Success and failure differ only in the log message; the waiting overlay is hidden in
        /// both cases.
        /// </summary>
        void onUseCustomOutfitResponse(bool isSuccess)
        {
            carSystem.OnUseCustomOutfitResponse -= onUseCustomOutfitResponse;
            if (isSuccess)
            {
                Debug.Log("設定預設造型成功");
            }
            else
            {
                Debug.LogWarning("設定預設造型失敗");
            }

            ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(waitingId);
        }

        /// <summary>
        /// Inspector-set entry for one slot; ToggleAction is stored so that the delegate added in
        /// onAfterShow can be removed in onHideBefore.
        /// </summary>
        [System.Serializable]
        class CarOutfitUI
        {
            public CarOutfitBtn BtnUI;
            public Toggle Toggle;
            public UnityEngine.Events.UnityAction<bool> ToggleAction;
        }
    }
}
