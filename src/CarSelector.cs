/*
 * Holds the list of profiles offered for selection and the single car object that displays the
 * current one. ShowCar records the chosen indexes and reapplies the profile to the reused object,
 * which is created through CarMgr only the first time. SetCarParts edits the current profile's
 * outfit and reapplies it to that car. One of the two set methods must fill the list before the
 * other calls.
 */
using UnityEngine;
using System.Collections.Generic;

public class CarSelector
{
    List<CarProfile> _carProfiles;

    GameObject _carObject;
    Car _car;

    int _currentCarIndex;
    int _currentOutfixIndex = -1;
    
    public GameObject CarObject
    {
        get
        {
            return _carObject;
        }
    }

    /// <summary>
    /// A null prefab clears the object but keeps the cached Car. Otherwise the object is parented
    /// under trans, keeping its local values, and moved to the parent's origin.
    /// </summary>
    public void SetCarObject(GameObject carPrefab = null, Transform trans = null)
    {
        _carObject = carPrefab;
        if (_carObject)
        {
            _car = _carObject.GetComponent<Car>();
            _carObject.transform.SetParent(trans, false);
            _carObject.transform.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// carIndex must be a valid index into the profile list; after the first call only the profile
    /// is reapplied.
    /// </summary>
    public GameObject ShowCar(int carIndex, int outfitIndex = -1)
    {
        _currentCarIndex = carIndex;
        _currentOutfixIndex = outfitIndex;

        CarProfile data = _carProfiles[carIndex];

        if (_carObject == null)
        {
            _carObject = MonoSingleton<CarMgr>.One.CreateShowCar(data, outfitIndex);
            _car = _carObject.GetComponent<Car>();
        }

        _car.SetCar(data, outfitIndex);

        Vector3 wheelPos = _car.GetFrontWheel().localPosition;
        _carObject.transform.localPosition = Vector3.zero;

        return _carObject;
    }

    public void SetCarProfileOrigins(Dictionary<string, CarProfileOrigin> carProfileOrigins)
    {
        if (_carProfiles == null)
        {
            _carProfiles = new List<CarProfile>();
        }
        else
        {
            _carProfiles.Clear();
        }

        // OutfitCurrent is copied as a struct, so changing Paint on each copy leaves the template
        // untouched.
        foreach (CarProfileOrigin cardProfile in carProfileOrigins.Values)
        {
            var data = cardProfile.Clone();
            List<CarOutfit> outfits = new List<CarOutfit>();

            foreach (string paint in cardProfile.SelectPaints)
            {
                CarOutfit outfit = cardProfile.OutfitCurrent;
                outfit.Paint = paint;

                outfits.Add(outfit);
            }

            data.OutfitList = outfits;

            _carProfiles.Add(data);
        }

    }

    public void SetCarProfiles(Dictionary<string, CarProfile> carProfiles)
    {
        if (_carProfiles == null)
        {
            _carProfiles = new List<CarProfile>();
        }
        else
        {
            _carProfiles.Clear();
        }

        foreach (CarProfile carProfile in carProfiles.Values)
        {
            _carProfiles.Add(carProfile);
        }
    }

    /// <summary>
    /// Writes the item into the stored profile, so the change persists in the list, then reapplies
    /// it with no outfit index. Any exception from SetCar is logged instead of thrown.
    /// </summary>
    public void SetCarParts(ItemType itemType, string itemName)
    {
        string part = Item.ItemToCarPartName(itemType);

        CarProfile profile = _carProfiles[_currentCarIndex];

        profile.SetCarOutfitPart(part, itemName);

        try
        {
            _car.SetCar(profile, -1);
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
        }
    }

    /// <summary>
    /// Returns the index of the first profile with that model name, or -1.
    /// </summary>
    public int GetCarIndex(string carId)
    {
        return _carProfiles.FindIndex(car => car.ModelName == carId);
    }
}
