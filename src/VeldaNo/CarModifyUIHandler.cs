/*
 * Runs a car customization screen for one car and one outfit slot at a time. Before its window
 * shows, it takes the car id and slot index from the outfit list screen, copies that saved slot
 * into a shared editing outfit, shows the car and opens the paint store page. Once shown, it
 * attaches a close button, two category toggles and thirteen page toggles; each page toggle opens
 * a store page with a camera view or, for speedometer and tachometer, the dashboard. Before
 * hiding, or when a profile or login screen opens, it diffs the editing outfit against the saved
 * slot, sends the changes through CarSystem and copies edits back on success.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ValriZo;
using SuperScrollView;
namespace VeldaNo
{
    /// <summary>
    /// Lives as a component on the customization window; all of its work is driven by the window's
    /// show and hide events and by toggle callbacks, not by per-frame updates.
    /// </summary>
    public class CarModifyUIHandler : MonoBehaviour
    {
        #region serialize template
        /// <summary>
        /// Source of the show and hide events that drive this handler: subscribed in Start and
        /// unsubscribed in OnDestroy, so its callbacks run for the whole life of the component.
        /// </summary>
        [SerializeField]
        private WindowHandler window;
        #endregion

        #region serialize fields

        [SerializeField]
        private Button closeBtn;

        /// <summary>
        /// The outward and outfit toggles pick a category; turning one on swaps which scroll rect
        /// of page toggles is visible and selects that category's first page.
        /// </summary>
        [SerializeField]
        private ToggleRemind outwardToggle;

        [SerializeField]
        private ToggleRemind outfitToggle;

        /// <summary>
        /// Besides selecting the paint page, this toggle's group is the one cleared for every
        /// outward-category page toggle in changeToggleOn.
        /// </summary>
        [SerializeField]
        private ToggleRemind paintToggle;

        [SerializeField]
        private ToggleRemind patternToggle;

        [SerializeField]
        private ToggleRemind stickerToggle;

        [SerializeField]
        private ToggleRemind windshieldToggle;

        /// <summary>
        /// This toggle's group is the one cleared for every outfit-category page toggle in
        /// changeToggleOn, so all nine outfit pages are expected to share it.
        /// </summary>
        [SerializeField]
        private ToggleRemind headLightToggle;

        [SerializeField]
        private ToggleRemind tailLightToggle;

        [SerializeField]
        private ToggleRemind wheelToggle;

        [SerializeField]
        private ToggleRemind wingToggle;

        [SerializeField]
        private ToggleRemind ledPatternToggle;

        [SerializeField]
        private ToggleRemind ledColorToggle;

        [SerializeField]
        private ToggleRemind licensePlateToggle;

        [SerializeField]
        private ToggleRemind speedometerToggle;

        [SerializeField]
        private ToggleRemind tachometerToggle;

        /// <summary>
        /// Holds the outward page toggles; shown only while the CarOutward category is active, with
        /// outfitScrollRect hidden at the same time.
        /// </summary>
        [SerializeField]
        private ScrollRect outwardScrollRect;

        [SerializeField]
        private ScrollRect outfitScrollRect;

        #endregion

        /// <summary>
        /// Collects every id returned by the waiting overlay when a request is sent; the whole list
        /// is passed to Hide by each response handler.
        /// </summary>
        private List<int> waitingIdList = new List<int>();
        /// <summary>
        /// Looked up once in init through ArkUIMgr; stays null if that UI entity is not available.
        /// onShowBefore reads the car id and slot index from it without a null check.
        /// </summary>
        private CarOutfitListUIHandler carOutfitListUI;
        /// <summary>
        /// Used by resetDashboard to set or clear the meter skins; like carOutfitListUI it is
        /// resolved in init and may be null if the entity is missing.
        /// </summary>
        private DashboardUIHandler dashboardUI;


        /// <summary>
        /// The player's car whose ModelName equals SelectingCarId, found in onShowBefore with
        /// FirstOrDefault, so it is null when no such car exists; resetDashboard checks for that
        /// case.
        /// </summary>
        private CarProfile selectingCarProfile;
        /// <summary>
        /// Created in Awake and set to null in OnDestroy after its callbacks are cleared;
        /// checkIsNeedSendChangeOutfit returns early when it is null, so nothing is sent after
        /// destruction.
        /// </summary>
        private CarSystem carSystem;

        /// <summary>
        /// All delegates are built once in init and kept in fields, because RemoveListener in
        /// onHideBefore only detaches the same delegate instance that AddListener received in
        /// onAfterShow.
        /// </summary>
        private UnityAction onCloseAction;
        private UnityAction<bool> onOutwardAction;
        private UnityAction<bool> onOutfitAction;
        private UnityAction<bool> onPaintAction;
        private UnityAction<bool> onPatternAction;
        private UnityAction<bool> onStickerAction;
        private UnityAction<bool> onWindshieldAction;
        private UnityAction<bool> onHeadLightAction;
        private UnityAction<bool> onTailLightAction;
        private UnityAction<bool> onWheelAction;
        private UnityAction<bool> onWingAction;
        private UnityAction<bool> onLEDPatternAction;
        private UnityAction<bool> onLEDColorAction;
        private UnityAction<bool> onLicensePlateAction;
        private UnityAction<bool> onSpeedometerAction;
        private UnityAction<bool> onTachometerAction;



        /// <summary>
        /// Copied from the outfit list screen in each onShowBefore; used both to find the car
        /// profile by ModelName and as the car id in requests sent to CarSystem.
        /// </summary>
        public string SelectingCarId
        {
            get;
            private set;
        }

        /// <summary>
        /// Index of the outfit slot being edited within the selected car's OutfitIDProfileList;
        /// also sent with every request so the change targets that slot.
        /// </summary>
        public int OutfitIndex
        {
            get;
            private set;
        }

        /// <summary>
        /// Baseline for the diff in checkIsNeedSendChangeOutfit. It is set to the list element
        /// itself, not a separate copy, so writes made through the response handlers into that slot
        /// are seen here too.
        /// </summary>
        [SerializeField]
        private CarOutfitIDProfile curCarOutfit = null;

        #region unity event method



        /// <summary>
        /// Creating CarSystem in Awake makes it exist before Start and before any window event can
        /// reach checkIsNeedSendChangeOutfit.
        /// </summary>
        private void Awake()
        {
            carSystem = new CarSystem();
        }

        private void Start()
        {
            // init runs before the window events are subscribed, so the toggle delegates already
            // exist when onAfterShow first adds them as listeners.
            init();
            window.OnShowBefore += onShowBefore;
            window.OnAfterShow += onAfterShow;
            window.OnHideBefore += onHideBefore;
        }

        private void OnDestroy()
        {
            // Removes the same handlers added in Start; then the car system's callbacks are
            // cleared and the reference dropped, which makes later diff checks return early.
            window.OnShowBefore -= onShowBefore;
            window.OnAfterShow -= onAfterShow;
            window.OnHideBefore -= onHideBefore;
            carSystem.ClearAllCallback();
            carSystem = null;
        }



        #endregion

        #region private method



        /// <summary>
        /// Resolves the sibling dashboard and outfit list handlers once, then builds every button
        /// and toggle delegate. Each toggle delegate acts only when isOn is true: in a Unity toggle
        /// group, switching selection fires onValueChanged with false on the toggle that turns off
        /// as well as true on the one that turns on, and without the check each switch would run
        /// twice.
        /// </summary>
        private void init()
        {
            if (carOutfitListUI == null)
            {
                GameObject carOutfitListUIGO = ArkUIMgr.Inst.GetUIEntity(UI.CarOutfitList);
                if (carOutfitListUIGO != null)
                {
                    carOutfitListUI = carOutfitListUIGO.GetComponent<CarOutfitListUIHandler>();
                }
            }

            if (dashboardUI == null)
            {
                GameObject dashboardUIGO = ArkUIMgr.Inst.GetUIEntity(UI.CarDashboard);
                if (dashboardUIGO != null)
                {
                    dashboardUI = dashboardUIGO.GetComponent<DashboardUIHandler>();
                }
            }

            // Closing hides this screen and also the dashboard if it was shown alone for a meter
            // page, so the dashboard does not stay on screen after customization ends.
            onCloseAction = () =>
            {
                ArkUIMgr.Inst.Hide(UI.CarModify);
                if (ArkUIMgr.Inst.IsShowingAlone(UI.CarDashboard))
                {
                    ArkUIMgr.Inst.HideAlone(UI.CarDashboard);
                }
            };

            // Category toggles do not change the page themselves; changeCategory turns on a page
            // toggle, and that toggle's own delegate opens the page.
            onOutwardAction = (isOn) =>
            {
                if (isOn)
                {
                    changeCategory(ProductCategory.CarOutward);
                }
            };

            onOutfitAction = (isOn) =>
            {
                if (isOn)
                {
                    changeCategory(ProductCategory.CarOutfit);
                }
            };

            // The dashboard hide here still runs when changePage returns early because the paint
            // page is already current; the same pattern repeats for each non-meter page below.
            onPaintAction = (isOn) =>
            {
                if (isOn)
                {
                    changePage(UI.CarPaintStore);
                    if(ArkUIMgr.Inst.IsShowingAlone(UI.CarDashboard))
                    {
                        ArkUIMgr.Inst.HideAlone(UI.CarDashboard);
                    }
                }
            };

            onPatternAction = (isOn) =>
            {
                if (isOn)
                {
                    changePage(UI.CarPatternStore);
                    if (ArkUIMgr.Inst.IsShowingAlone(UI.CarDashboard))
                    {
                        ArkUIMgr.Inst.HideAlone(UI.CarDashboard);
                    }
                }
            };

            onStickerAction = (isOn) =>
            {
                if (isOn)
                {
                    changePage(UI.CarStickerStore);
                    if (ArkUIMgr.Inst.IsShowingAlone(UI.CarDashboard))
                    {
                        ArkUIMgr.Inst.HideAlone(UI.CarDashboard);
                    }
                }
            };

            onWindshieldAction = (isOn) =>
            {
                if (isOn)
                {
                    changePage(UI.CarWindShieldStore);
                    if (ArkUIMgr.Inst.IsShowingAlone(UI.CarDashboard))
                    {
                        ArkUIMgr.Inst.HideAlone(UI.CarDashboard);
                    }
                }
            };

            onHeadLightAction = (isOn) =>
            {
                if (isOn)
                {
                    changePage(UI.CarHeadLightStore);
                    if (ArkUIMgr.Inst.IsShowingAlone(UI.CarDashboard))
                    {
                        ArkUIMgr.Inst.HideAlone(UI.CarDashboard);
                    }
                }
            };

            onTailLightAction = (isOn) =>
            {
                if (isOn)
                {
                    changePage(UI.CarTailLightStore);
                    if (ArkUIMgr.Inst.IsShowingAlone(UI.CarDashboard))
                    {
                        ArkUIMgr.Inst.HideAlone(UI.CarDashboard);
                    }
                }
            };

            onWheelAction = (isOn) =>
            {
                if (isOn)
                {
                    changePage(UI.CarWheelStore);
                    if (ArkUIMgr.Inst.IsShowingAlone(UI.CarDashboard))
                    {
                        ArkUIMgr.Inst.HideAlone(UI.CarDashboard);
                    }
                }
            };

            onWingAction = (isOn) =>
            {
                if (isOn)
                {
                    changePage(UI.CarWingStore);
                    if (ArkUIMgr.Inst.IsShowingAlone(UI.CarDashboard))
                    {
                        ArkUIMgr.Inst.HideAlone(UI.CarDashboard);
                    }
                }
            };

            onLEDPatternAction = (isOn) =>
            {
                if (isOn)
                {
                    changePage(UI.CarLEDPatternStore);
                    if (ArkUIMgr.Inst.IsShowingAlone(UI.CarDashboard))
                    {
                        ArkUIMgr.Inst.HideAlone(UI.CarDashboard);
                    }
                }
            };

            onLEDColorAction = (isOn) =>
            {
                if (isOn)
                {
                    changePage(UI.CarLEDColorStore);
                    if (ArkUIMgr.Inst.IsShowingAlone(UI.CarDashboard))
                    {
                        ArkUIMgr.Inst.HideAlone(UI.CarDashboard);
                    }
                }
            };

            onLicensePlateAction = (isOn) =>
            {
                if (isOn)
                {
                    changePage(UI.CarLicensePlateStore);
                    if (ArkUIMgr.Inst.IsShowingAlone(UI.CarDashboard))
                    {
                        ArkUIMgr.Inst.HideAlone(UI.CarDashboard);
                    }
                }
            };

            // Meter pages need the dashboard visible. resetDashboard runs after changePage even
            // when the page was already current, so each time this toggle turns on, the dashboard
            // shows the saved slot's speedometer and tachometer skins again.
            onSpeedometerAction = (isOn) =>
            {
                if (isOn)
                {
                    changePage(UI.CarSpeedometerStore);
                    if (!ArkUIMgr.Inst.IsShowingAlone(UI.CarDashboard))
                    {
                        ArkUIMgr.Inst.ShowAlone(UI.CarDashboard);
                    }
                    resetDashboard();
                }
            };

            onTachometerAction = (isOn) =>
            {
                if (isOn)
                {
                    changePage(UI.CarTachometerStore);
                    if (!ArkUIMgr.Inst.IsShowingAlone(UI.CarDashboard))
                    {
                        ArkUIMgr.Inst.ShowAlone(UI.CarDashboard);
                    }
                    resetDashboard();
                }
            };
        }

        /// <summary>
        /// Subscribes to UI show events only for the time the window is visible, so a profile or
        /// login screen opened meanwhile can trigger a send of pending edits.
        /// </summary>
        private void onShowBefore()
        {
            ArkUIMgr.Inst.OnShowUI += onUIMgrShowUI;
            // Requires carOutfitListUI to have been found in init; the car id and slot index come
            // from whatever that screen has selected at this moment.
            SelectingCarId = carOutfitListUI.SelectingCarId;
            OutfitIndex = carOutfitListUI.SelectingOutfitIndex;

            selectingCarProfile = ValriZo.ISingleton<DataMgr>.Inst.PlayerCarProfileList.Where(w => w.ModelName == SelectingCarId).FirstOrDefault();
            // Preconditions: the car must be in PlayerCarProfileList and OutfitIndex must be
            // within its OutfitIDProfileList, since the profile is used and indexed here with no
            // check.
            curCarOutfit = selectingCarProfile.OutfitIDProfileList[OutfitIndex];
            // Edits are made on the shared editing outfit; the saved slot stays unchanged as the
            // baseline that checkIsNeedSendChangeOutfit compares against.
            curCarOutfit.CopyDataTo(ValriZo.ISingleton<DataMgr>.Inst.EditingCarOutfit);

            // AppCarMgr gets the full car list first; the car itself is shown only when the store
            // bundle exists, using the index AppCarMgr maps from the car id.
            ValriZo.ISingleton<AppCarMgr>.Inst.SetPlayerCarProfile(ValriZo.ISingleton<DataMgr>.Inst.PlayerCarProfileList);
            if (ValriZoFlow.Inst.IsStoreBundleExist())
            {
                ValriZo.ISingleton<AppCarMgr>.Inst.ShowCar(ValriZo.ISingleton<AppCarMgr>.Inst.GetCarIndex(SelectingCarId), OutfitIndex);
            }

            // Opens the paint store page, which matches the paint toggle that resetUI selects once
            // the window has finished showing.
            updateUI();
        }

        private void onAfterShow()
        {
            // resetUI runs before any listener is attached, so the toggles it switches on set
            // their visual state only and do not re-run the page delegates.
            resetUI();
            closeBtn.onClick.AddListener(onCloseAction);
            outfitToggle.Toggle.onValueChanged.AddListener(onOutfitAction);
            outwardToggle.Toggle.onValueChanged.AddListener(onOutwardAction);

            paintToggle.Toggle.onValueChanged.AddListener(onPaintAction);
            patternToggle.Toggle.onValueChanged.AddListener(onPatternAction);
            stickerToggle.Toggle.onValueChanged.AddListener(onStickerAction);

            windshieldToggle.Toggle.onValueChanged.AddListener(onWindshieldAction);

            headLightToggle.Toggle.onValueChanged.AddListener(onHeadLightAction);
            tailLightToggle.Toggle.onValueChanged.AddListener(onTailLightAction);
            wheelToggle.Toggle.onValueChanged.AddListener(onWheelAction);
            wingToggle.Toggle.onValueChanged.AddListener(onWingAction);

            ledPatternToggle.Toggle.onValueChanged.AddListener(onLEDPatternAction);
            ledColorToggle.Toggle.onValueChanged.AddListener(onLEDColorAction);

            licensePlateToggle.Toggle.onValueChanged.AddListener(onLicensePlateAction);
            speedometerToggle.Toggle.onValueChanged.AddListener(onSpeedometerAction);
            tachometerToggle.Toggle.onValueChanged.AddListener(onTachometerAction);
        }

        /// <summary>
        /// Runs the diff and send before tearing down listeners and the dashboard. OnShowUI is
        /// dropped first so no further profile or login show can start another send once the window
        /// is going away.
        /// </summary>
        private void onHideBefore()
        {
            ArkUIMgr.Inst.OnShowUI -= onUIMgrShowUI;

            checkIsNeedSendChangeOutfit();

            closeBtn.onClick.RemoveListener(onCloseAction);

            outfitToggle.Toggle.onValueChanged.RemoveListener(onOutfitAction);
            outwardToggle.Toggle.onValueChanged.RemoveListener(onOutwardAction);

            paintToggle.Toggle.onValueChanged.RemoveListener(onPaintAction);
            patternToggle.Toggle.onValueChanged.RemoveListener(onPatternAction);
            stickerToggle.Toggle.onValueChanged.RemoveListener(onStickerAction);

            windshieldToggle.Toggle.onValueChanged.RemoveListener(onWindshieldAction);

            headLightToggle.Toggle.onValueChanged.RemoveListener(onHeadLightAction);
            tailLightToggle.Toggle.onValueChanged.RemoveListener(onTailLightAction);
            wheelToggle.Toggle.onValueChanged.RemoveListener(onWheelAction);
            wingToggle.Toggle.onValueChanged.RemoveListener(onWingAction);

            ledPatternToggle.Toggle.onValueChanged.RemoveListener(onLEDPatternAction);
            ledColorToggle.Toggle.onValueChanged.RemoveListener(onLEDColorAction);

            licensePlateToggle.Toggle.onValueChanged.RemoveListener(onLicensePlateAction);
            speedometerToggle.Toggle.onValueChanged.RemoveListener(onSpeedometerAction);
            tachometerToggle.Toggle.onValueChanged.RemoveListener(onTachometerAction);

            // A meter page may have left the dashboard shown alone; it is hidden here together
            // with the showroom so neither outlives the customization screen.
            if(ArkUIMgr.Inst.IsShowingAlone(UI.CarDashboard))
            {
                ArkUIMgr.Inst.HideAlone(UI.CarDashboard);
            }
            
            ValriZo.ISingleton<AppCarMgr>.Inst.SwitchShowRoom(false);
        }

        /// <summary>
        /// Only the profile and login screens trigger a send; every other UI shown while this
        /// window is open leaves pending edits alone until the window hides.
        /// </summary>
        private void onUIMgrShowUI(UI ui)
        {
            if(ui == UI.Profile || ui == UI.ArcadeLogin)
            {
                checkIsNeedSendChangeOutfit();
            }
        }





        #region UI



        /// <summary>
        /// Returns the screen to its default state on every show: both page strips hidden, all
        /// category toggles cleared, then the outward category and its paint toggle selected.
        /// </summary>
        private void resetUI()
        {
            outwardScrollRect.gameObject.SetActive(false);
            outfitScrollRect.gameObject.SetActive(false);

            // Clearing the group first makes the next isOn assignment a real value change even if
            // outward was already on from a previous visit.
            outwardToggle.Toggle.group.SetAllTogglesOff();

            outwardToggle.Toggle.isOn = true;
            // Called directly because listeners are not yet attached when resetUI runs from
            // onAfterShow, so turning the toggle on above does not reach onOutwardAction.
            changeCategory(ProductCategory.CarOutward);
        }

        private void updateUI()
        {
            changePage(UI.CarPaintStore);
        }

        /// <summary>
        /// Swaps the visible page strip and selects the category's default page: paint for
        /// CarOutward, headlight for CarOutfit. When listeners are attached, the toggle turned on
        /// by changeToggleOn opens that page through its delegate; for example choosing the outfit
        /// category ends in changePage(UI.CarHeadLightStore).
        /// </summary>
        private void changeCategory(ProductCategory category)
        {
            switch (category) {
                case ProductCategory.CarOutward: {
                        // A normalized position of 0 scrolls the strip back to its left edge, so
                        // the default first toggle is in view.
                        outwardScrollRect.horizontalNormalizedPosition = 0.0f;
                        outwardScrollRect.gameObject.SetActive(true);
                        outfitScrollRect.gameObject.SetActive(false);

                        changeToggleOn(category, UI.CarPaintStore);
                    }
                    break;
                case ProductCategory.CarOutfit: {
                        outwardScrollRect.gameObject.SetActive(false);
                        outfitScrollRect.horizontalNormalizedPosition = 0.0f;
                        outfitScrollRect.gameObject.SetActive(true);

                        changeToggleOn(category, UI.CarHeadLightStore);
                    }
                    break;
            }
        }

        /// <summary>
        /// Shows a store page under the CarModify screen and moves the showroom camera to the
        /// matching item type. Meter pages instead show the dashboard and switch the showroom off;
        /// every other page hides the dashboard and switches the showroom on.
        /// </summary>
        private void changePage(UI page)
        {
            // Skipping when the page is already current avoids showing it again and restarting the
            // camera coroutine when the same toggle fires twice.
            if (ArkUIMgr.Inst.CurUIName == page)
            {
                return;
            }

            ArkUIMgr.Inst.Show(page, UI.CarModify, false);
            switch(page)
            {
                case UI.CarPaintStore:
                    {
                        // The camera move runs as a coroutine on this component, so it keeps
                        // running across frames while this component's GameObject stays active.
                        StartCoroutine(
                            ValriZo.ISingleton<AppCarMgr>.Inst.ShowRoomAndSetCamera(
                                ItemType.Paint));
                    }
                    break;
                case UI.CarPatternStore:
                    {
                        StartCoroutine(
                            ValriZo.ISingleton<AppCarMgr>.Inst.ShowRoomAndSetCamera(
                                global::ItemType.Decal));
                    }
                    break;
                case UI.CarStickerStore:
                    {
                        StartCoroutine(
                            ValriZo.ISingleton<AppCarMgr>.Inst.ShowRoomAndSetCamera(
                                ItemType.Sticker));
                    }
                    break;
                case UI.CarWindShieldStore:
                    {
                        StartCoroutine(
                            ValriZo.ISingleton<AppCarMgr>.Inst.ShowRoomAndSetCamera(
                                global::ItemType.Glass));
                    }
                    break;
                case UI.CarHeadLightStore:
                    {
                        StartCoroutine(
                            ValriZo.ISingleton<AppCarMgr>.Inst.ShowRoomAndSetCamera(
                                ItemType.HeadLight));
                    }
                    break;
                case UI.CarTailLightStore:
                    {
                        StartCoroutine(
                            ValriZo.ISingleton<AppCarMgr>.Inst.ShowRoomAndSetCamera(
                                ItemType.TailLight));
                    }
                    break;
                case UI.CarWheelStore:
                    {
                        StartCoroutine(
                            ValriZo.ISingleton<AppCarMgr>.Inst.ShowRoomAndSetCamera(
                                ItemType.Wheel));
                    }
                    break;
                case UI.CarWingStore:
                    {
                        StartCoroutine(
                            ValriZo.ISingleton<AppCarMgr>.Inst.ShowRoomAndSetCamera(
                                ItemType.Wing));
                    }
                    break;
                case UI.CarLEDPatternStore:
                    {
                        StartCoroutine(
                            ValriZo.ISingleton<AppCarMgr>.Inst.ShowRoomAndSetCamera(
                                ItemType.LEDPattern));
                    }
                    break;
                case UI.CarLEDColorStore:
                    {
                        StartCoroutine(
                            ValriZo.ISingleton<AppCarMgr>.Inst.ShowRoomAndSetCamera(
                                ItemType.LEDColor));
                    }
                    break;
                case UI.CarLicensePlateStore:
                    {
                        StartCoroutine(
                            ValriZo.ISingleton<AppCarMgr>.Inst.ShowRoomAndSetCamera(
                                ItemType.LicensePlate));
                    }
                    break;
                case UI.CarSpeedometerStore:
                    {
                        if(ArkUIMgr.Inst.CurUIName != UI.CarSpeedometerStore)
                        {
                            resetDashboard();
                        }
                    }
                    break;
                case UI.CarTachometerStore:
                    {
                        if(ArkUIMgr.Inst.CurUIName != UI.CarTachometerStore)
                        {
                            resetDashboard();
                        }
                    }
                    break;
            }

            // Meter pages show the dashboard and switch the showroom off, while all other pages
            // reverse both, so at most one of the two is visible after any page change.
            if(page == UI.CarSpeedometerStore || page == UI.CarTachometerStore)
            {
                if (!ArkUIMgr.Inst.IsShowingAlone(UI.CarDashboard))
                {
                    ArkUIMgr.Inst.ShowAlone(UI.CarDashboard);
                }

                ValriZo.ISingleton<AppCarMgr>.Inst.SwitchShowRoom(false);
            }
            else
            {
                if (ArkUIMgr.Inst.IsShowingAlone(UI.CarDashboard))
                {
                    ArkUIMgr.Inst.HideAlone(UI.CarDashboard);
                }

                ValriZo.ISingleton<AppCarMgr>.Inst.SwitchShowRoom(true);
            }
        }

        /// <summary>
        /// Turns on the toggle for one page inside a category's group. A page that has no case
        /// under the given category leaves every toggle in that group off; for example CarOutward
        /// with UI.CarWheelStore clears the outward toggles and selects none.
        /// </summary>
        public void changeToggleOn(ProductCategory category, UI page)
        {
            switch (category) {
                case ProductCategory.CarOutward: {
                        // A Unity toggle fires onValueChanged only when its value changes, so
                        // every toggle in the group is cleared first to guarantee that the chosen
                        // page toggle's delegate runs.
                        paintToggle.Toggle.group.SetAllTogglesOff();
                        switch(page)
                        {
                            case UI.CarPaintStore:
                                {
                                    paintToggle.Toggle.isOn = true;
                                }
                                break;
                            case UI.CarPatternStore:
                                {
                                    patternToggle.Toggle.isOn = true;
                                }
                                break;
                            case UI.CarStickerStore:
                                {
                                    stickerToggle.Toggle.isOn = true;
                                }
                                break;
                            case UI.CarWindShieldStore:
                                {
                                    windshieldToggle.Toggle.isOn = true;
                                }
                                break;
                        }
                    }
                    break;
                case ProductCategory.CarOutfit: {
                        headLightToggle.Toggle.group.SetAllTogglesOff();
                        switch (page)
                        {
                            case UI.CarHeadLightStore:
                                {
                                    headLightToggle.Toggle.isOn = true;
                                }
                                break;
                            case UI.CarTailLightStore:
                                {
                                    tailLightToggle.Toggle.isOn = true;
                                }
                                break;
                            case UI.CarWheelStore:
                                {
                                    wheelToggle.Toggle.isOn = true;
                                }
                                break;
                            case UI.CarWingStore:
                                {
                                    wingToggle.Toggle.isOn = true;
                                }
                                break;
                            case UI.CarLEDPatternStore:
                                {
                                    ledPatternToggle.Toggle.isOn = true;
                                }
                                break;
                            case UI.CarLEDColorStore:
                                {
                                    ledColorToggle.Toggle.isOn = true;
                                }
                                break;
                            case UI.CarLicensePlateStore:
                                {
                                    licensePlateToggle.Toggle.isOn = true;
                                }
                                break;
                            case UI.CarSpeedometerStore:
                                {
                                    speedometerToggle.Toggle.isOn = true;
                                }
                                break;
                            case UI.CarTachometerStore:
                                {
                                    tachometerToggle.Toggle.isOn = true;
                                }
                                break;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Hides the reminder marker on all fifteen toggles, category and page ones alike.
        /// </summary>
        private void setNewProductRemind()
        {
            outwardToggle.RemindUI.HideRemind();
            outfitToggle.RemindUI.HideRemind();
            paintToggle.RemindUI.HideRemind();
            patternToggle.RemindUI.HideRemind();
            stickerToggle.RemindUI.HideRemind();
            windshieldToggle.RemindUI.HideRemind();
            headLightToggle.RemindUI.HideRemind();
            tailLightToggle.RemindUI.HideRemind();
            wheelToggle.RemindUI.HideRemind();
            wingToggle.RemindUI.HideRemind();
            ledPatternToggle.RemindUI.HideRemind();
            ledColorToggle.RemindUI.HideRemind();
            licensePlateToggle.RemindUI.HideRemind();
            speedometerToggle.RemindUI.HideRemind();
            tachometerToggle.RemindUI.HideRemind();
        }
        #endregion

        #region web response

        /// <summary>
        /// Compares fourteen part fields of the saved slot and the editing outfit. For each field
        /// that differs, an empty or null edited value adds the part's ItemType number to
        /// removeCategoryList, any other value adds the part name to customParts, and unchanged
        /// fields add nothing. Example: saved Paint "A" edited to "B" and saved Wheel "W" edited to
        /// "" gives customParts ["B"] and removeCategoryList [(int)ItemType.Wheel], so both
        /// requests are sent.
        /// </summary>
        private void checkIsNeedSendChangeOutfit()
        {
            CarOutfitIDProfile editingCarOutfit = ValriZo.ISingleton<DataMgr>.Inst.EditingCarOutfit;
            // Returns without sending when the component is destroyed or no outfit was ever
            // loaded, such as before the first show.
            if (carSystem == null || editingCarOutfit == null || curCarOutfit == null)
            {
                return;
            }

            List<string> customParts = new List<string>();
            List<int> removeCategoryList = new List<int>();
            // Strings are compared with !=, so a saved null and an edited empty string differ and
            // count as a change, which then lands in the removal list.
            if(curCarOutfit.Paint != editingCarOutfit.Paint)
            {
                if(string.IsNullOrEmpty(editingCarOutfit.Paint))
                {
                    removeCategoryList.Add((int)ItemType.Paint);
                }
                else
                {
                    customParts.Add(editingCarOutfit.Paint);
                }
            }

            if(curCarOutfit.Decal != editingCarOutfit.Decal)
            {
                if(string.IsNullOrEmpty(editingCarOutfit.Decal))
                {
                    removeCategoryList.Add((int)global::ItemType.Decal);
                }
                else
                {
                    customParts.Add(editingCarOutfit.Decal);
                }
            }

            if(curCarOutfit.Sticker != editingCarOutfit.Sticker)
            {
                if(string.IsNullOrEmpty(editingCarOutfit.Sticker))
                {
                    removeCategoryList.Add((int)ItemType.Sticker);
                }
                else
                {
                    customParts.Add(editingCarOutfit.Sticker);
                }
            }

            if(curCarOutfit.Glass != editingCarOutfit.Glass)
            {
                if(string.IsNullOrEmpty(editingCarOutfit.Glass))
                {
                    removeCategoryList.Add((int)global::ItemType.Glass);
                }
                else
                {
                    customParts.Add(editingCarOutfit.Glass);
                }
            }

            if(curCarOutfit.HeadLight != editingCarOutfit.HeadLight)
            {
                if(string.IsNullOrEmpty(editingCarOutfit.HeadLight))
                {
                    removeCategoryList.Add((int)ItemType.HeadLight);
                }
                else
                {
                    customParts.Add(editingCarOutfit.HeadLight);
                }
            }

            if(curCarOutfit.TailLight != editingCarOutfit.TailLight)
            {
                if(string.IsNullOrEmpty(editingCarOutfit.TailLight))
                {
                    removeCategoryList.Add((int)ItemType.TailLight);
                }
                else
                {
                    customParts.Add(editingCarOutfit.TailLight);
                }
            }

            if(curCarOutfit.Wheel != editingCarOutfit.Wheel)
            {
                if(string.IsNullOrEmpty(editingCarOutfit.Wheel))
                {
                    removeCategoryList.Add((int)ItemType.Wheel);
                }
                else
                {
                    customParts.Add(editingCarOutfit.Wheel);
                }
            }

            if(curCarOutfit.LEDColor != editingCarOutfit.LEDColor)
            {
                if(string.IsNullOrEmpty(editingCarOutfit.LEDColor))
                {
                    removeCategoryList.Add((int)ItemType.LEDColor);
                }
                else
                {
                    customParts.Add(editingCarOutfit.LEDColor);
                }
            }

            if (curCarOutfit.Speedometer != editingCarOutfit.Speedometer)
            {
                if (string.IsNullOrEmpty(editingCarOutfit.Speedometer))
                {
                    removeCategoryList.Add((int)ItemType.Speedometer);
                }
                else
                {
                    customParts.Add(editingCarOutfit.Speedometer);
                }
            }

            if (curCarOutfit.Tachometer != editingCarOutfit.Tachometer)
            {
                if (string.IsNullOrEmpty(editingCarOutfit.Tachometer))
                {
                    removeCategoryList.Add((int)ItemType.Tachometer);
                }
                else
                {
                    customParts.Add(editingCarOutfit.Tachometer);
                }
            }

			if (curCarOutfit.TachometerStyle != editingCarOutfit.TachometerStyle)
            {
				if (string.IsNullOrEmpty(editingCarOutfit.TachometerStyle))
                {
                    removeCategoryList.Add((int)ItemType.TachometerStyle);
				}
				else
				{
					customParts.Add(editingCarOutfit.TachometerStyle);
				}
			}

            if(curCarOutfit.LicensePlate != editingCarOutfit.LicensePlate)
            {
                if (string.IsNullOrEmpty(editingCarOutfit.LicensePlate))
                {
                    removeCategoryList.Add((int)ItemType.LicensePlate);
                }
                else
                {
                    customParts.Add(editingCarOutfit.LicensePlate);
                }
            }

            if(curCarOutfit.LEDPattern != editingCarOutfit.LEDPattern)
            {
                if (string.IsNullOrEmpty(editingCarOutfit.LEDPattern))
                {
                    removeCategoryList.Add((int)ItemType.LEDPattern);
                }
                else
                {
                    customParts.Add(editingCarOutfit.LEDPattern);
                }
            }

            if(curCarOutfit.Wing != editingCarOutfit.Wing)
            {
                if (string.IsNullOrEmpty(editingCarOutfit.Wing))
                {
                    removeCategoryList.Add((int)ItemType.Wing);
                }
                else
                {
                    customParts.Add(editingCarOutfit.Wing);
                }
            }

            // Each request shows its own waiting overlay and subscribes its response handler just
            // before sending, so both a set and a remove request can be pending at the same time.
            if (customParts.Count > 0)
            {
                // The overlay's duration comes from the local config, and its returned id is
                // stored so the response handler can hide it.
                waitingIdList.Add(ValriZo.ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show(
                    "設定造型改裝", GameManager.Inst.LocalConfig.SendCmdWaitingUIDuration));
                carSystem.OnSetCustomOutfitResponse += onSetCustomOutfitResponse;
                carSystem.SendSetCustomOutfit(OutfitIndex, SelectingCarId, customParts);
            }

            // Removal is sent separately from setting parts; it carries the slot index as its last
            // argument, while the set request takes it first.
            if(removeCategoryList.Count > 0)
            {
                waitingIdList.Add(ValriZo.ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show(
                    "發送卸下裝備", GameManager.Inst.LocalConfig.SendCmdWaitingUIDuration));

                carSystem.OnRemoveOutfitResponse += onRemoveOutfitResponse;
                carSystem.SendRemoveCurrentOutfit(SelectingCarId, removeCategoryList, OutfitIndex);
            }
        }

        /// <summary>
        /// Detaches itself first, so a later send can subscribe again without the handler running
        /// twice. The edited values are copied into the saved outfit slot only when isSuccess is
        /// true.
        /// </summary>
        private void onSetCustomOutfitResponse(bool isSuccess)
        {
            carSystem.OnSetCustomOutfitResponse -= onSetCustomOutfitResponse;

            if (isSuccess)
                ValriZo.ISingleton<DataMgr>.Inst.EditingCarOutfit.CopyDataTo(selectingCarProfile.OutfitIDProfileList[OutfitIndex]);
            // Passes the whole waiting id list, so this handler is expected to close overlays from
            // either pending request.
            ValriZo.ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(waitingIdList);
        }

        /// <summary>
        /// Mirrors the set-response handler: it detaches itself, copies the full editing outfit
        /// into the saved slot only on success, then hides the waiting overlays.
        /// </summary>
        private void onRemoveOutfitResponse(bool isSuccess)
        {
            carSystem.OnRemoveOutfitResponse -= onRemoveOutfitResponse;

            if (isSuccess)
                ValriZo.ISingleton<DataMgr>.Inst.EditingCarOutfit.CopyDataTo(selectingCarProfile.OutfitIDProfileList[OutfitIndex]);
            ValriZo.ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(waitingIdList);
        }

        private void changeCurrentOutfit(bool isSuccess)
        {
            // Looks the car up again by model name instead of using selectingCarProfile, so it
            // needs that car to still be present in PlayerCarProfileList.
            CarProfile targetCarProfile = ValriZo.ISingleton<DataMgr>.Inst.PlayerCarProfileList.Where(w => w.ModelName == SelectingCarId).FirstOrDefault();
            if(isSuccess)
            {
                ValriZo.ISingleton<DataMgr>.Inst.EditingCarOutfit.CopyDataTo(targetCarProfile.OutfitIDProfileList[OutfitIndex]);
            }
            else
            {
                Debug.LogWarning("設定造型改裝失敗");
            }

            // Runs on success and failure alike: after a failure it overwrites the editing outfit
            // with the saved slot, undoing the unsaved edits.
            targetCarProfile.OutfitIDProfileList[OutfitIndex].CopyDataTo(ValriZo.ISingleton<DataMgr>.Inst.EditingCarOutfit);
        }

        /// <summary>
        /// Detaches itself on every call, logs a warning when the request fails, then hides all
        /// pending waiting overlays.
        /// </summary>
        private void onUseCustomOutfitResponse(bool isSuccess)
        {
            carSystem.OnUseCustomOutfitResponse -= onUseCustomOutfitResponse;

            if(isSuccess)
            {

            }
            else
            {
                Debug.LogWarning("設定預設造型失敗");
            }

            ValriZo.ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(waitingIdList);
        }

        /// <summary>
        /// Sets the dashboard skins from the saved slot, not the editing outfit, so meter previews
        /// show what is stored for that slot. With no selected car it clears the dashboard instead;
        /// both branches need dashboardUI to have been found in init.
        /// </summary>
        private void resetDashboard()
        {
            if(selectingCarProfile != null)
            {
                // Meter part names are looked up as sprites in the UI config's speedometer and
                // tachometer sets, each with string.Empty as the second argument.
                string speedometerMaterialName = selectingCarProfile.OutfitIDProfileList[OutfitIndex].Speedometer;
                string tachometerMaterialName = selectingCarProfile.OutfitIDProfileList[OutfitIndex].Tachometer;
                dashboardUI.SetSpeedometerSkin(ValriZo.ISingleton<UIConfigMgr>.Inst.SpeedometerConfig.GetResource<Sprite>(speedometerMaterialName, string.Empty));
                dashboardUI.SetTachometerSkin(ValriZo.ISingleton<UIConfigMgr>.Inst.TachometerConfig.GetResource<Sprite>(tachometerMaterialName, string.Empty));
            }
            else
            {
                dashboardUI.Clean();
            }
        }
        #endregion
        #endregion
    }
}
