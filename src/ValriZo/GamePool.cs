/*
 * Reuses copies of one prefab instead of creating and destroying them each time. Awake pre-creates
 * inactive copies up to Limit. Spawn moves a copy from the resting list to the in-use list,
 * creating one when none rest. Despawn and DespawnAll send copies back, or destroy them once Limit
 * copies are already resting.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ValriZo
{
public class GamePool : MonoBehaviour {

    //限制出現上限
    public int Limit;
    public GameObject Prefab;
    //正在使用的
    private List<GameObject> usingObjects = new List<GameObject>();
    //靜置的
    private List<GameObject> restObjects = new List<GameObject>();

    void Awake()
    {
        // With no prefab, or a Limit of zero or less, nothing is pre-created and Spawn creates
        // copies on demand.
        if (Prefab != null && Limit > 0)
        {
            while ((usingObjects.Count + restObjects.Count) < Limit)
                restObjects.Add(InstantiateObject());
        }
    }

    /// <summary>
    /// Returns the internal list, not a copy, so it reflects later spawns and despawns.
    /// </summary>
    public List<GameObject> GetUseObjects()
    {
        return usingObjects;
    }

    public GameObject Spawn(Transform parent)
    {
        //如果池子中沒有物件了，就新生一個
        if (restObjects.Count == 0)
            restObjects.Add(InstantiateObject());

        //從休息中取出物件，並標記為使用中
        GameObject target = restObjects[0];
        restObjects.RemoveAt(0);
        usingObjects.Add(target);

        //初始化設定
        target.transform.SetParent(parent);
        // Scale and position are reset after reparenting because SetParent keeps the world
        // transform by default, which would carry over the new parent's scale.
        target.transform.localScale = new Vector3(1, 1, 1);
        target.transform.localPosition = Vector3.zero;
        target.SetActive(true);
        return target;
    }

    public void Despawn(GameObject target)
    {
        if(usingObjects.Contains(target))
        {
            //從使用清單中移除
            usingObjects.Remove(target);
            //如果沒超過上限的話就回去pool中不然就銷毀
            if (restObjects.Count < Limit)
            {
                //回去pool中
                restObjects.Add(target);
                //隱藏物件
                target.SetActive(false);
                //設為pool的小孩
                target.transform.SetParent(transform);
            }
            else
            {
                Destroy(target);
            }
        }
        else
        {
            Debug.LogWarningFormat("欲回收的物件[{0}]非使用狀態", target.name);
        }
    }

    public void DespawnAll()
    {
        for (int i = 0; i < usingObjects.Count; i++)
        {
            GameObject target = usingObjects[i];
            //如果沒超過上限的話就回去pool中不然就銷毀
            if (restObjects.Count < Limit)
            {
                //回去pool中
                restObjects.Add(target);
                //隱藏物件
                target.SetActive(false);
                //設為pool的小孩
                target.transform.SetParent(transform);
            }
            else
            {
                Destroy(target);
            }
        }

        // Cleared only after the loop so the indices stay valid while iterating.
        usingObjects.Clear();
    }

    private GameObject InstantiateObject()
    {
        GameObject instanceObject = Instantiate(Prefab, transform);
        instanceObject.transform.localScale = new Vector3(1, 1, 1);
        instanceObject.transform.localPosition = Vector3.zero;
        instanceObject.SetActive(false);

        return instanceObject;
    }
}
}
