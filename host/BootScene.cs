using System;
using UnityEngine;
using ValriZo;
using VeldaNo;

namespace Host
{
    /// <summary>
    /// The boot scene "MainScene", built in code since no scene file exists: the objects the game
    /// expects to find in it, with their serialized settings.
    /// </summary>
    public static class BootScene
    {
        public const string Name = "MainScene";

        /// <summary>Pages that sit in the scene from the start (ArkUIMgr.preloadUINames).</summary>
        static readonly UI[] preloadPages = { UI.Loading };

        /// <summary>How long fetched server data counts as fresh (each DataTimer's RefreshCD).</summary>
        const float DataRefreshSeconds = 60;

        public static void Build(Config config)
        {
            // Awake order matters where one singleton reads another in its Awake (a page's
            // WindowHandler reads LocalizationManager), as Unity's script execution order would set.
            GameObject localization = EngineAssets.BuildPrefab("LocalizationManager", typeof(LocalizationManager));
            SetField(localization.GetComponent<LocalizationManager>(), "languageMap", Resources.Load<LanguageMap>("LanguageMap"));
            Place(localization);

            GameObject gameManager = EngineAssets.BuildPrefab("GameManager", typeof(GameManager));
            SetField(gameManager.GetComponent<GameManager>(), "localConfig", config);
            Place(gameManager);

            GameObject uiMgr = EngineAssets.BuildPrefab("ArkUIMgr", typeof(ArkUIMgr));
            SetField(uiMgr.GetComponent<ArkUIMgr>(), "preloadUINames", preloadPages);
            Place(uiMgr);

            Spawn<UnityEngine.EventSystems.EventSystem>("EventSystem");
            Spawn<AudioManager>("AudioManager");
            Spawn<AudioDataBase>("AudioDataBase");
            GameObject timers = EngineAssets.BuildPrefab("DataTimerMgr", typeof(DataTimerMgr), typeof(DataTimerAutoRefreshItem));
            var dataTimers = new System.Collections.Generic.List<DataTimer>();
            foreach (Data key in Enum.GetValues(typeof(Data)))
                dataTimers.Add(new DataTimer { Key = key, RefreshCD = DataRefreshSeconds });
            SetField(timers.GetComponent<DataTimerMgr>(), "dataTimers", dataTimers);
            Place(timers);
            Spawn<IAPMgr>("IAPMgr");
            Spawn<InputMgr>("InputMgr");
            Spawn<AssetBundles.Manager.AssetBundleManager>("AssetBundleManager");

            Transform uiRoot = Spawn<UIRoot>("UIRoot").transform;
            foreach (UI page in preloadPages)
                Place(PageTable.Build(page)).transform.SetParent(uiRoot, false);
            Spawn("PopMsg", typeof(PopMsgUIHandler)).transform.SetParent(uiRoot, false);
            Spawn("Waiting", typeof(WaitingUIHandler)).transform.SetParent(uiRoot, false);
            Spawn("DailyRewardMsg", typeof(DailyRewardMsgUIHandler)).transform.SetParent(uiRoot, false);
            Spawn<ValriZoFlow>("ValriZoFlow");
        }

        /// <summary>The garage showroom that the lobby loads beside the boot scene.</summary>
        public const string Showroom = "Garage_03";

        /// <summary>The showroom's objects that the code looks up: the camera controller and its camera.</summary>
        public static void BuildShowroom()
        {
            GameObject camera = new GameObject("Camera", typeof(Camera));
            camera.transform.SetParent(Spawn<ShowRoomCameraController>("ShowRoom").transform, false);
        }

        static GameObject Spawn<T>(string name) where T : Component
        {
            return Spawn(name, typeof(T));
        }

        static GameObject Spawn(string name, params Type[] components)
        {
            return Place(EngineAssets.BuildPrefab(name, components));
        }

        /// <summary>
        /// Puts a built object into the scene. Its Awake and OnEnable run once the whole scene is
        /// built, in the order the objects were placed.
        /// </summary>
        static GameObject Place(GameObject template)
        {
            GameObject go = UnityEngine.Object.Instantiate(PrefabContent.Complete(template));
            go.name = template.name;
            UnityEngine.Object.DestroyImmediate(template);
            return go;
        }

        static void SetField(object target, string field, object value)
        {
            target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public)
                .SetValue(target, value);
        }
    }
}
