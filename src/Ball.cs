/*
 * Ball that moves by physics velocity, bounces until it is stopped or tweened to an end point, and
 * re-skins itself on colour-theme changes. Init resets it to a hidden, collider-less, non-booster
 * state; Move launches it and turns the collider on; Stop or StopInPlace freeze it again.
 * FixedUpdate and OnCollisionEnter2D share a collision counter, and once it passes five the ball
 * gets nudged out of near-horizontal or near-vertical paths. Two theme handlers are registered,
 * and isBooster decides which one acts, so a booster ball keeps its power sprite and only changes
 * tint.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Alpha;
using DG.Tweening;

public class Ball : MonoBehaviour
{
    [SerializeField] SpriteRenderer spriteRenderer;

    Transform           myTransform;
    Rigidbody2D         rigidbody;
    CircleCollider2D    circleCollider2D;

    /// <summary>
    /// True between Move and Stop/StopInPlace; FixedUpdate and the collision counter only act while
    /// it is set.
    /// </summary>
    bool isMove;    
    public float speed = 7;

    public Transform GetTransform
    {
        get { return myTransform; }
    }

    public bool IsMove
    {
        get { return isMove; }
    }

    /// <summary>
    /// Running end-point coroutine, kept so Init can stop it; cleared when the coroutine finishes.
    /// </summary>
    Coroutine coroutine;
    /// <summary>
    /// Collisions since the last Move or Init; FixedUpdate only corrects the velocity once this
    /// exceeds 5.
    /// </summary>
    int nothingCollisionCount;

    bool isBooster;
    
    /// <summary>
    /// Normal-ball handler: it does nothing while boosted, so only ChangeColorThemeBooster reacts
    /// then. It resets the tint to white and picks the sprite for the theme.
    /// </summary>
    void ChangeColorTheme(COLORTHEME colortheme)
    {
        if (this.isBooster)
        {
            return;
        }

        this.spriteRenderer.color = Color.white;

        if (colortheme == COLORTHEME.DAY)
        {
            spriteRenderer.sprite = Singleton<BNB.SpriteManager>.Instance.GetSprite("obj_ball_2");
        }
        else
        {
            spriteRenderer.sprite = Singleton<BNB.SpriteManager>.Instance.GetSprite("obj_ball");
        }
    }

    /// <summary>
    /// Booster handler: it only tints, because SetBooster(true) has already set the power sprite.
    /// </summary>
    void ChangeColorThemeBooster(COLORTHEME colortheme)
    {
        if (!this.isBooster)
        {
            return;
        }

        if (colortheme == COLORTHEME.DAY)
        {
            this.spriteRenderer.color = new Color(255f / 255f, 196f / 255f, 90f / 255f);
        }
        else
        {
            this.spriteRenderer.color = Color.white;
        }
    }

    public void Init(float camSize)
    {
        // Removing each handler before adding it keeps repeated Init calls on a pooled ball from
        // stacking registrations.
        ColorThemeHandler.RemoveController(this.ChangeColorTheme);
        ColorThemeHandler.RemoveController(this.ChangeColorThemeBooster);
        ColorThemeHandler.AddController(this.ChangeColorTheme);
        ColorThemeHandler.AddController(this.ChangeColorThemeBooster);

        // Scale follows camera size relative to 5.68 and is capped at 1. For example, camSize 4.26
        // gives 0.75, and camSize 7 gives 1.
        float value = camSize / 5.68f;
        if (value > 1.0f)
        {
            value = 1.0f;
        }

        myTransform.localScale = Vector3.one * value;        
        circleCollider2D.enabled = false;
        nothingCollisionCount = 0;
        this.isBooster = false;        
        // With isBooster false this goes through ChangeColorTheme, so the normal sprite for the
        // current theme is applied.
        SetBooster(false);
        SetVisible(false);
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
            coroutine = null;
        }            
    }

    public void ChangeOrderInLayer(int layer = 2)
    {
        spriteRenderer.sortingOrder = layer;
    }

    public void SetBooster(bool isBooster)
    {
        this.isBooster = isBooster;

        if (isBooster)
        {
            spriteRenderer.sprite = Singleton<BNB.SpriteManager>.Instance.GetSprite("obj_ball_power");
            ChangeColorThemeBooster(ColorThemeHandler.GetColorTheme());
        }
        else
        {
            ChangeColorTheme(ColorThemeHandler.GetColorTheme());
        }
    }

    public void SetVisible(bool isVisible)
    {
        spriteRenderer.enabled = isVisible;
    }
    
    /// <summary>
    /// dir is expected to be a unit vector, so the resulting speed equals speed. Launching also
    /// resets the collision counter.
    /// </summary>
    public void Move (Vector3 dir)
    {
        SetVisible(true);
        isMove = true;
        circleCollider2D.enabled = true;
        rigidbody.velocity = dir * speed;
        nothingCollisionCount = 0;
    }

    public void MoveToUp()
    {
        int random = Random.Range(0, 2);
        Vector3 vel = rigidbody.velocity.normalized;
        if (random == 1)
        {
            random = Random.Range(0, 81);
            vel.x = vel.x - Mathf.Cos(random / 180 * Mathf.PI);
        }
        else
        {
            random = Random.Range(280, 361);
            vel.x = vel.x - Mathf.Cos(random / 180 * Mathf.PI);
        }

        // Forcing y positive sends the ball upward whatever its vertical direction was; the result
        // is renormalised to full speed.
        vel.y = Mathf.Abs(vel.y);

        rigidbody.velocity = vel.normalized * speed;
    }

    public void MoveToEndPoint(Vector3 pos, System.Action callback)
    {        
        coroutine = StartCoroutine(CoMoveToEndPoint(pos, callback));
    }

    /// <summary>
    /// The 0.31 s wait outlasts the 0.3 s tween, so the callback runs after the ball has reached
    /// pos.
    /// </summary>
    IEnumerator CoMoveToEndPoint(Vector3 pos, System.Action callback)
    {
        myTransform.DOMove(pos, 0.3f);        
        yield return new WaitForSeconds(0.31f);
        if (callback != null)
        {
            callback();
        }
        coroutine = null;
    }

    /// <summary>
    /// Besides stopping, this snaps the local y to -0.04 and keeps x and z.
    /// </summary>
    public void Stop()
    {
        isMove = false;
        circleCollider2D.enabled = false;
        rigidbody.velocity = Vector3.zero;
        myTransform.localPosition = new Vector3(myTransform.localPosition.x, -0.04f, myTransform.localPosition.z);
    }

    public void StopInPlace()
    {
        isMove = false;
        circleCollider2D.enabled = false;
        rigidbody.velocity = Vector3.zero;
    }

    void Awake()
    {
        myTransform         = transform;
        rigidbody           = GetComponent<Rigidbody2D>();
        circleCollider2D    = GetComponent<CircleCollider2D>();
    }

    /// <summary>
    /// Example with speed 7 and velocity (0.01, 7): vec.x is under 0.05, so vec becomes (0.5, 1),
    /// and the velocity becomes (3.5, 7). A near-zero y is set to -0.5 in the same way, which
    /// pushes the ball downward.
    /// </summary>
    void FixedUpdate()
    {
        if (isMove)
        {
            if(nothingCollisionCount > 5)
            {
                Vector2 vec = rigidbody.velocity;
                if (Mathf.Abs(vec.x) < 0.05f)
                {
                    vec.x = 0.5f;
                    vec.y = vec.y / speed;
                    rigidbody.velocity = vec * speed;
                }
                if (Mathf.Abs(vec.y) < 0.05f)
                {
                    vec.y = -0.5f;
                    vec.x = vec.x / speed;
                    rigidbody.velocity = vec * speed;
                }
            }
        }
    }    
    
    void OnCollisionEnter2D(Collision2D collision)
    {
        if (isMove)
        {
            nothingCollisionCount++;
        }
    }
}
