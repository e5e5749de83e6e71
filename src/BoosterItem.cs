/*
 * Each time the object is enabled, it schedules its own return to the object pool two seconds
 * later; Init only places it at a world position.
 */
using System.Collections;
using UnityEngine;

public class BoosterItem : MonoBehaviour
{
    private Transform myTransform;

    private void Awake()
    {
        myTransform = transform;
    }

    private void OnEnable()
    {
        StartCoroutine(CoRemove());
    }

    private IEnumerator CoRemove()
    {
        yield return new WaitForSeconds(2f);
        Alpha.Singleton<ObjectPoolManager>.Instance.Release(gameObject);
    }
    
    public void Init(Vector3 pos)
    {
        myTransform.position = pos;
    }
}
