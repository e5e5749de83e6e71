/*
 * Each activation starts a 3.5-second timer that hands the object back to the shared pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BallAdder : MonoBehaviour {
	
    private void OnEnable() {
        StartCoroutine(CoRemove());
    }

    IEnumerator CoRemove() {
        yield return new WaitForSeconds(3.5f);
        ObjectPoolManager.Instance.Release(gameObject);
    }
}
