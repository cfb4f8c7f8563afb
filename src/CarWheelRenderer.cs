/*
 * Represents one wheel built from a root object with the direct children "rotate", "center" and
 * "bottom", found by name in the constructor. SetRimModel creates a rim model under rotate and
 * resets its local position, rotation and scale. It gives the rim the root's layer and keeps its
 * Renderer so SetRimMaterial can assign a material. WheelPart names material slots and WheelType
 * names wheel positions.
 */
using UnityEngine;


public class CarWheelRenderer : CarBaseRenderer
{
    public enum WheelPart
    {
        DISC,
        RIM,
        TIRE,
        CALIPER,
        /// <summary>
        /// MAX has the value 4, one past CALIPER.
        /// </summary>
        MAX,
    }

    public enum WheelType
    {
        FL,
        RL,
        RR,
        FR,
    }

    // 回転用オブジェクト
    GameObject _rotate;
    GameObject _center;
    GameObject _bottom;

    WheelType _type;            //どこについてるホイールか 左上左下右下右上
    Renderer _rim;       //表面　ここのマットを色を変えることで色を変える

    public WheelType Type { get { return _type; } }

    public CarWheelRenderer(GameObject obj, WheelType type) : base(obj)
    {
        _type = type;
        // Find searches direct children only; if a child is missing, reading .gameObject on the
        // null result throws.
        _rotate = _root.transform.Find("rotate").gameObject;// 回転用
        _center = _root.transform.Find("center").gameObject;
        _bottom = _root.transform.Find("bottom").gameObject;
    }

    public GameObject Rotate{get{return _rotate;}}
    public GameObject Center{get{return _center;}}
    public GameObject Bottom{get{return _bottom;}}
    public GameObject Root { get { return _root; } }

    public Renderer Rim{get{return _rim;}}

    public Transform SetRimModel(GameObject prefab, bool bRemove = false)
    {

        if (bRemove)
        {
            RemoveChild(2, _rotate);
        }

        // リムの場所をリムポイントに合わせる

        GameObject obj = Object.Instantiate(prefab);
        Transform tr = obj.transform;
        // Setting parent this way keeps the world pose, which is why the local values are reset
        // right after.
        tr.parent = _rotate.transform;
        tr.gameObject.layer = _root.layer;
        tr.localPosition = Vector3.zero;
        tr.localRotation = Quaternion.identity;
        tr.localScale = Vector3.one;
        // SetRimMaterial depends on this; until a rim is set, or if the prefab root has no
        // Renderer, _rim is null.
        _rim = tr.GetComponent<Renderer>();

        return tr;// 後でリムマテリアル変えるのに使用する
    }

    public void SetRimMaterial(ref Material mat)
    {
        _rim.sharedMaterial = mat;
    }

    public void SetRotation(Vector3 _delta)
    {
        // Assigns the given vector as rotate's world position.
        _rotate.transform.position = _delta;
    }

    public void SetBurnVisble(bool _isOn)
    {
    }
}
