/*
 * Singleton that loads the showroom scene additively and forwards car, part and camera requests to
 * the ShowRoomCameraController found in it. Init starts the load, and showRoom and showRoomCamera
 * stay null until it finishes, so the other methods need it done first. The profile setters build
 * id-to-profile dictionaries for the car selector and record each car's list position in
 * curCarIndexDic. GetCarIndex reads that map to give ShowCar its index. Overloads taking
 * VeldaNo.ItemType cast it through int to the global ItemType, so the two enums need matching
 * numeric values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ValriZo;
using UnityEngine;
using UnityEngine.SceneManagement;
using Ark;
using UnityEngine.UI;

namespace VeldaNo
{
    public class AppCarMgr : ISingleton<AppCarMgr>
    {
        AsyncOperation asyncLoad = null;
        ShowRoomCameraController showRoom;
        
        [SerializeField] Camera showRoomCamera;

        const string _showroomName = "Garage_03";

        GameObject curCarModel;

        /// <summary>
        /// Maps model name to list position from the last profile setter call; both setters clear
        /// it first.
        /// </summary>
        Dictionary<string, int> curCarIndexDic = new Dictionary<string, int>();

        public int CurCarIndex { get; private set; }

        public void Init ()
        {
            // The asyncLoad check stops a second load from starting while one runs. Once loaded,
            // showRoom is set, so later calls do nothing.
            if (showRoom == null && asyncLoad == null)
            {
                ArkUtility.StartAsync(loadShowRoom(null));
            }
        }

        public void SetCarStoreProfile(List<string> carIds,Dictionary<string, CarProfileOrigin> tempProfile)
        {
            curCarIndexDic.Clear();

            var list = new Dictionary<string, global::CarProfile>();
            for (int i = 0; i < carIds.Count; i++)
            {
                // A car id missing from tempProfile throws KeyNotFoundException, and two cars with
                // the same ModelName make Add throw.
                global::CarProfile profile = tempProfile[carIds[i]]; 
                // Keyed by ModelName, while the dictionary passed to the selector is keyed by car
                // id.
                curCarIndexDic.Add(profile.ModelName, i);
                list.Add(carIds[i], profile);
            }

            showRoom.CarSelector.SetCarProfiles(list);
        }


        public void SetPlayerCarProfile(List<CarProfile> carProfiles)
        {
            curCarIndexDic.Clear();

            var list = new Dictionary<string, global::CarProfile>();

            for (int i = 0; i < carProfiles.Count; i++)
            {
                global::CarProfile profile = new global::CarProfile();

                profile.ModelName = carProfiles[i].ModelName;
                profile.LicenseNumber = carProfiles[i].LicenseNumber;

                profile.OutfitCurrent = getCarOutfit(carProfiles[i].DefaultOutfitIDProfile);
                profile.OutfitList = new List<CarOutfit>();
                for (int j = 0; j < carProfiles[i].OutfitIDProfileList.Count; j++)
                {
                    profile.OutfitList.Add(getCarOutfit(carProfiles[i].OutfitIDProfileList[j]));

                }

                list.Add(carProfiles[i].ModelName, profile);
                curCarIndexDic.Add(carProfiles[i].ModelName, i);

            }

            showRoom.CarSelector.SetCarProfiles(list);

        }

        public void CloseAndSetBlack()
        {
            showRoom.SetCameraBlack();
            SwitchShowRoom(false);
        }

        public void SwitchShowRoom(bool active)
        {
            // Skips the write when the camera is already in the requested state.
            if(showRoomCamera.enabled == active) return;
            showRoomCamera.enabled = active;
        }

        public void SetCamera(global::ItemType itemType) {
            showRoom.SetCamera(itemType);
        }

        public void SetCamera(ItemType itemType) { SetCamera((global::ItemType)(int)itemType); }

        public IEnumerator ShowRoomAndSetCamera(ItemType itemType) { return ShowRoomAndSetCamera((global::ItemType)(int)itemType); }

        public IEnumerator ShowRoomAndSetCamera(global::ItemType itemType)
        {
            showRoom.SetCamera(itemType);
            // WaitForSeconds counts scaled time, so the camera is enabled 0.4 scaled seconds after
            // the view is set.
            yield return new WaitForSeconds(0.4f);
            showRoomCamera.enabled = true;
        }

        public int GetCarIndex(string carId)
        {
            // Returns -1 for an unknown name, which ShowCar treats as no car.
            if (curCarIndexDic.ContainsKey(carId))
                return curCarIndexDic[carId];
            else
                return -1;
        }


        public void ShowCar(int carIndex, int outfitIndex = -1)
        {
            // CurCarIndex is updated even for -1, while the previously shown model is left as it
            // is.
            CurCarIndex = carIndex;

            if (carIndex != -1)
            {
                curCarModel = showRoom.ShowCar(carIndex, outfitIndex);
                if (curCarModel != null)
                    curCarModel.SetActive(true);
            }
        }

        public void HideCar()
        {
            if(curCarModel != null)
                curCarModel.SetActive(false);
        }

        public void SetPart (ItemType itemType, string itemName) { SetPart((global::ItemType)(int)itemType, itemName); }

        public void SetPart (global::ItemType itemType, string itemName)
        {
            // Part changes are dropped while the store bundle is not present.
            if(ValriZoFlow.Inst.IsStoreBundleExist())
                showRoom.CarSelector.SetCarParts(itemType, itemName);
        }


        CarOutfit getCarOutfit(CarOutfitIDProfile data)
        {
            return new CarOutfit
            {
                Paint = data.Paint,
                Decal = data.Decal,
                Sticker = data.Sticker,
                Glass = data.Glass,
                HeadLight = data.HeadLight,
                TailLight = data.TailLight,
                Wheel = data.Wheel,
                Caliper = data.Caliper,
                Wing = data.Wing,
                LEDPattern = data.LEDPattern,
                LEDColor = data.LEDColor,
                LicensePlate = data.LicensePlate,
                Speedometer = data.Speedometer,
                Tachometer = data.Tachometer,
                TachometerStyle = data.TachometerStyle
            };
        }

        private IEnumerator loadShowRoom(Action onFinished)
        {
            asyncLoad = SceneManager.LoadSceneAsync(_showroomName , LoadSceneMode.Additive);
            // Polls once per frame until the additive load completes.
            while (asyncLoad.isDone == false)
            {
                yield return null;
            }

            // The showroom becomes the active scene and its controller is looked up. Its child
            // camera starts disabled until SwitchShowRoom or ShowRoomAndSetCamera turns it on.
            SceneManager.SetActiveScene(SceneManager.GetSceneByName(_showroomName));
            showRoom = UnityEngine.Object.FindObjectOfType<ShowRoomCameraController>();
            showRoomCamera = showRoom.GetComponentInChildren<Camera>();
            showRoomCamera.enabled = false;
            // Clearing asyncLoad ends the in-progress state that Init checks.
            asyncLoad = null;

            if (onFinished != null) onFinished();
        }
    }

}
