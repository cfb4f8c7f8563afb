/*
 * Loads vehicle assets and car rendering configs from the Vehicle asset category and holds car
 * prefabs in static fields. Init warms the car shader and loads the base car prefab. LoadCar calls
 * Init lazily when that prefab is missing and then picks a prefab by CarType. LoadConfig
 * deserializes a per-car renderer config dictionary, with a fallback name, and prepares each entry
 * before returning it.
 */
using SD5;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

public class CarDataLoader
{
    private static readonly string _bundleCategoryName = "Vehicle";
    private static readonly string _carPrefabName = "Car.prefab";
    private static readonly string _playerCarPrefabName = "PlayerCar.prefab";
    private static readonly string _npcCarPrefabName = "NpcCar.prefab";
    private static readonly string _cutSceneCarPrefabName = "CutsceneCar.prefab";

    private static GameObject _carPrefab;
    private static GameObject _playerCarPrefab;
    private static GameObject _npcCarPrefab;
    private static GameObject _cutSceneCarPrefab;
    
    public static T1 LoadData<T1>(string dataID) where T1 : UnityEngine.Object {
        var data = AssetLoader.Load<T1>(_bundleCategoryName, dataID);
        return data;
    }

    /// <summary>
    /// Uses the same category as LoadData but goes through AssetBundleCache instead of AssetLoader.
    /// </summary>
    public static T1 LoadCachedData<T1>(string dataID) where T1 : UnityEngine.Object {
        var data = AssetBundleCache.Load<T1>(_bundleCategoryName, dataID);
        return data;
    }
    
    public static void Init() {
        RenderingSetup.WarmUpCarShader();

        _carPrefab = LoadData<GameObject>(_carPrefabName);
    }
    
    public static void Destroy() {
        _carPrefab = null;
        _playerCarPrefab = null;
        _npcCarPrefab = null;
        _cutSceneCarPrefab = null;
    }
    
    public static GameObject LoadCar(CarType carType) {
        if (_carPrefab == null) {
            Init();
        }
        // Show returns the prefab that Init loads. Player, NPC and CutScene return their own
        // static fields, and any other type returns null.
        if (carType == CarType.Player) {
            return _playerCarPrefab;
        } else if (carType == CarType.NPC) {
            return _npcCarPrefab;
        } else if (carType == CarType.Show) {
            return _carPrefab;
        } else if (carType == CarType.CutScene) {
            return _cutSceneCarPrefab;
        }
        return null;
    }

    public static Dictionary<CarModelRenderer.CarSetupCmdType, CarModelRendererConfig> LoadConfig(string dataID, bool toUnload = true) {
        var tmp_data = Serializer.LoadFromFile<Dictionary<CarModelRenderer.CarSetupCmdType, CarModelRendererConfig>>(dataID, _bundleCategoryName, Settings, toUnload);
        // When no data is found, ids not starting with Default_ are retried once under the common
        // outfit name from CarProfile; the result can still be null.
        if (tmp_data == null && !dataID.StartsWith("Default_")) {
            dataID = CarProfile.GetCommonOutfitName(dataID);
            tmp_data = Serializer.LoadFromFile<Dictionary<CarModelRenderer.CarSetupCmdType, CarModelRendererConfig>>(dataID, _bundleCategoryName, Settings, toUnload);
        }
        if (tmp_data != null) {
            foreach (KeyValuePair<CarModelRenderer.CarSetupCmdType, CarModelRendererConfig> pair in tmp_data) {
                // Every entry is converted before the caller sees it, while a null result skips
                // this and is returned as null.
                pair.Value.ConvertToData();
            }
        }
        return tmp_data;
    }

    //bool是不是需要卸载，在Car World Light中用到，
    //卸载所有Light相关的，会导致RuntimeResources里面配的Light参数丢失
    private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings() {
        TypeNameHandling = TypeNameHandling.Auto
    };    
}
