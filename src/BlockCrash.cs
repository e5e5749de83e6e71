/*
 * Each activation waits two seconds, then returns the object to the pool by deactivating it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BlockCrash : MonoBehaviour {

    private void OnEnable() {
        StartCoroutine(CoRemove());
    }

    IEnumerator CoRemove() {
        yield return new WaitForSeconds(2f);
        ObjectPoolManager.Instance.Release(gameObject);
    }

}
