/*
 * Each activation waits half a second, then returns the object to the pool by deactivating it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class FireLine : MonoBehaviour {
	
    private void OnEnable() {
        StartCoroutine(CoRemove());
    }

    IEnumerator CoRemove() {
        yield return new WaitForSeconds(0.5f);
        ObjectPoolManager.Instance.Release(gameObject);
    }
}
