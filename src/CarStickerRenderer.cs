/*
 * Places stickers on a car. The constructor indexes the root's direct children by name as sticker
 * positions and keeps the MeshFilter of each receiver renderer. SetShaderValue removes existing
 * stickers, loads the sticker template and starts BakeSticker. BakeSticker adds temporary
 * MeshColliders to the receivers and creates one sticker per data entry at its matching position.
 * It waits one frame and then removes the colliders. Clear stops a running bake and removes both
 * the stickers and any colliders still present.
 */
using UnityEngine;
using System.Collections.Generic;
using ch.sycoforge.Decal;
using System.Collections;

public class CarStickerRenderer : CarBaseRenderer
{
    public const string StickerPrefab = "CarSticker.prefab";

    Material _material;
    Dictionary<string, Transform> _position;
    List<CarStickerData> _sticker;
    MeshFilter[] _receivers;
    MeshCollider[] _reciverColliders;
    int _partIndex = -1;
    int _atlasIndex = -1;
    Coroutine _bakeStickerCoroutine;

    /// <summary>
    /// Only direct children become positions; a child whose name repeats replaces the earlier one
    /// in the map.
    /// </summary>
    public CarStickerRenderer(GameObject obj, List<Renderer> receivers) : base(obj)
    {
        Transform tr = obj.transform;
        int c = tr.childCount;
        _position = new Dictionary<string, Transform>();

        for (int i = 0; i < c; i++)
        {
            Transform tr2 = tr.GetChild(i);
            _position[tr2.name] = tr2;
        }

        // MeshFilter for recievers
        _receivers = new MeshFilter[receivers.Count];

        for (int i = 0; i < receivers.Count; i++)
        {
            _receivers[i] = receivers[i].GetComponent<MeshFilter>();
        }

    }

    public void SetShaderValue(Dictionary<string, Dictionary<string, ShaderValue>> data)
    {
        UnloadStickerObj();
        // Empty data still removes the current stickers before returning, so an empty set means no
        // stickers.
        if (data.Count == 0) return;
        GameObject template = AssetLoader.Load<GameObject>("Vehicle", StickerPrefab);
        if (template == null) return;
        _bakeStickerCoroutine = Coroutiner.StartCoroutine(BakeSticker(template, data));
    }

    public void Clear()
    {
        if (_bakeStickerCoroutine != null)
        {
            Coroutiner.StopCoroutine(_bakeStickerCoroutine);
            _bakeStickerCoroutine = null;
        }
        UnloadStickerObj();
        RemoveRecivers();
    }

    /// <summary>
    /// The colliders exist only during the bake and give the decals a receiver surface for hit
    /// detection.
    /// </summary>
    System.Collections.IEnumerator BakeSticker(GameObject stickTemplate, Dictionary<string, Dictionary<string, ShaderValue>> data)
    {
        SetupRecivers();
        _sticker = new List<CarStickerData>();

        foreach (KeyValuePair<string, Dictionary<string, ShaderValue>> kvp in data)
        {
            LoadStickerObj(stickTemplate, kvp.Key, kvp.Value);
        }

        // Waits one frame before removing the colliders, so the new stickers get a frame with the
        // receivers still collidable.
        yield return null;

        RemoveRecivers();
        _bakeStickerCoroutine = null;
    }

    int GetIntValue(string name, Dictionary<string, ShaderValue> data)
    {
        ShaderValue dataValue;
        data.TryGetValue(name, out dataValue);
        if (dataValue == null) return 0;
        data.Remove(name);
        return (int)((FloatShaderValue)dataValue).Value;
    }

    void LoadStickerObj(GameObject template, string positionID, Dictionary<string, ShaderValue> data)
    {
        Transform value;
        _position.TryGetValue(positionID, out value);

        // Position ids with no matching child are skipped, and no sticker is created for them.
        if (value == null)
        {
            return;
        }

        GameObject stickerObj = GameObject.Instantiate(template, value);
        EasyDecal e = stickerObj.GetComponent<EasyDecal>();

        //for raytracing hit detection:
        //The code assigns the same layer of the car paint of the reciever object
        //to the DecalRenderer child object to do the raytracing correctly.
        e.DecalRenderer.gameObject.layer = value.gameObject.layer;

        // The CarStickerData constructor removes AtlasIndex and ReverseX from this nested
        // dictionary, changing the caller's data.
        CarStickerData sticker = new CarStickerData(positionID, e, data);
        _sticker.Add(sticker);
    }

    void UnloadStickerObj()
    {
        if (_sticker == null) return;
        for (int i = 0; i < _sticker.Count; i++)
        {
            _sticker[i].Remove();
            // Each entry is destroyed and cleared before the list is dropped, and _sticker
            // becoming null is what makes a later call return early.
            _sticker[i] = null;
        }
        _sticker = null;
    }

    void SetupRecivers()
    {
        int len = _receivers.Length;
        _reciverColliders = new MeshCollider[len];
        for (int i = 0; i < len; i++)
        {
            // MeshFilter for recievers
            _reciverColliders[i] = _receivers[i].gameObject.AddComponent<MeshCollider>();
            // The collider takes the receiver's shared mesh, so it matches the rendered shape
            // without copying the mesh.
            _reciverColliders[i].sharedMesh = _receivers[i].sharedMesh;
        }
    }

    void RemoveRecivers()
    {
        if (_reciverColliders == null) return;
        foreach (MeshCollider c in _reciverColliders)
        {
            // DestroyImmediate removes the collider in the same frame rather than at frame end.
            GameObject.DestroyImmediate(c);
        }
        _reciverColliders = null;
    }

}
