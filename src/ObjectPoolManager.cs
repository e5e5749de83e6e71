/*
 * Pools scene objects by prefab name. The inspector prefabs are indexed by name on Awake.
 * GetObject hands out an inactive pooled instance or creates a new one, and Release just
 * deactivates the object so a later GetObject can reuse it. An instance counts as free only by
 * being inactive, so anything deactivated some other way also goes back into the pool.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPoolManager : Alpha.Singleton<ObjectPoolManager> {

    [SerializeField]
    private GameObject[] objects;

    public Transform myTransform { get; private set; }

    private Dictionary<string, GameObject> dicObjects = new Dictionary<string, GameObject>();

    private Dictionary<string, List<GameObject>> pool = new Dictionary<string, List<GameObject>>();



    private void Awake() {
        myTransform = transform;
        for (int i = 0; i < objects.Length; i++) {
            // Two prefabs with the same name make Add throw.
            dicObjects.Add(objects[i].name, objects[i]);
        }
    }

    private GameObject NewObject(string name) {
        if (!dicObjects.ContainsKey(name)) {
            Debug.LogError("No has item : " + name);
            return null;
        }
        var item = Instantiate(dicObjects[name]);
        if (pool.ContainsKey(name)) {
             pool[name].Add(item);
        }
        else {
            var list = new List<GameObject>();
            list.Add(item);
            pool.Add(name, list);
        }
        return item;
    }

    public GameObject GetObject(string name) {
        GameObject go = null;
        if (pool.ContainsKey(name)) {
            for (int i = 0; i < pool[name].Count; i++) {
                // The first inactive instance in creation order is reused.
                if (pool[name][i].activeSelf == false) {
                    go = pool[name][i];
                    break;
                }
            }
        }
        if (go == null) {
            go = NewObject(name);
        }
        go.SetActive(true);
        return go;
    }

    public T GetObject<T>(string name) where T : class {
        var go = GetObject(name);
        var component = go.GetComponent<T>();
        // If the component is missing, the object stays active and is not released.
        if(component == null) {
            Debug.LogError(name + " Component is NULL!");
            return default(T);
        }
        return component; 
    }

    public void Release(GameObject gameObject) {
        gameObject.SetActive(false);
    }
}
