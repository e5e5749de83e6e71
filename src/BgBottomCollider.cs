/*
 * Hands any object that reaches the bottom wall to GameManager.StopBall.
 */
using UnityEngine;
using Alpha;

public class BgBottomCollider : MonoBehaviour
{
    void OnCollisionEnter2D(Collision2D collision)
    {        
        Singleton<GameManager>.Instance.StopBall(collision.gameObject);
    }
}
