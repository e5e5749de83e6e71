/*
 * Each activation plays the "line" sound, waits half a second, then returns the object to the
 * pool.
 */
using Alpha;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ItemLine : MonoBehaviour {

    private void OnEnable() {
        StartCoroutine(CoRemove());
    }

    IEnumerator CoRemove() {
        APSound.Play("line");
        yield return new WaitForSeconds(0.5f);
        ObjectPoolManager.Instance.Release(gameObject);
    }
}
