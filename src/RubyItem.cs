/*
 * Moves a ruby from a start to an end position while it spins, then runs an optional callback,
 * plays a sound and hands the object back to the pool.
 */
using System;
using System.Collections;
using UnityEngine;
using DG.Tweening;
using Alpha;

public class RubyItem : MonoBehaviour {
    Transform myTransform;
    
    private void Awake() {
        myTransform = transform;
    }

    public void StartMove(Vector3 startPos, Vector3 endPos, Action callback = null) {
        // Clears the rotation left from an earlier use, so each spin starts at zero.
        myTransform.localEulerAngles = Vector3.zero;
        myTransform.position = startPos;
        
        StartCoroutine(CoMove(endPos, callback));
    }

    private IEnumerator CoMove(Vector3 endPos, Action callback) {
        myTransform.DOMove(endPos, 1.2f).SetEase(Ease.OutCubic);
        // Six 0.2 s loops total 1.2 s, so the spin ends with the move.
        myTransform.DORotate(new Vector3(0,180,0), 0.2f).SetLoops(6);
        
        yield return new WaitForSeconds(1.2f);

        callback?.Invoke();
        APSound.Play("ruby", 1f, false);
        
        Singleton<ObjectPoolManager>.Instance.Release(gameObject);
    }
}
