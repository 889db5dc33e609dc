using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pool of reusable objects. The prefabs are listed on it in the scene and asked for by name.
/// </summary>
public class LsObjectPool : MonoBehaviour
{
    public static LsObjectPool Static = null;

    public GameObject[] arrayPrefab;

    Dictionary<string, List<GameObject>> dicFree = new Dictionary<string, List<GameObject>>();
    Dictionary<GameObject, string> dicTaken = new Dictionary<GameObject, string>();

    void Awake()
    {
        Static = this;
    }

    void OnDestroy()
    {
        Static = null;
    }

    /// <summary>
    /// Gives an inactive instance: a returned one when there is one, else a new copy of the
    /// prefab. The caller activates it.
    /// </summary>
    public GameObject Take(string inName)
    {
        GameObject go = null;
        List<GameObject> listFree;
        if (dicFree.TryGetValue(inName, out listFree))
        {
            listFree.RemoveAll(item => !item);
            if (listFree.Count > 0)
            {
                go = listFree[listFree.Count - 1];
                listFree.RemoveAt(listFree.Count - 1);
            }
        }

        if (go == null)
        {
            GameObject prefab = System.Array.Find(arrayPrefab, item => item.name == inName);
            if (prefab == null)
            {
                Debug.LogError("LsObjectPool.Take - no prefab : " + inName);
                return null;
            }
            go = Instantiate(prefab);
            go.name = inName;
            go.SetActive(false);
        }

        dicTaken[go] = inName;
        return go;
    }

    public void Return(GameObject inObject)
    {
        inObject.SetActive(false);

        string name;
        if (dicTaken.TryGetValue(inObject, out name))
        {
            dicTaken.Remove(inObject);
            if (!dicFree.ContainsKey(name))
            {
                dicFree.Add(name, new List<GameObject>());
            }
            dicFree[name].Add(inObject);
        }
    }
}
