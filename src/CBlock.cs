using System.Collections;
using UnityEngine;
using Alpha;
using DG.Tweening;

/// <summary>
/// Base of every board block: its cell, type and life, the damage flash, and removal that keeps it
/// hidden in its slot until the turn ends so the turn can be undone.
/// </summary>
public class CBlock : MonoBehaviour
{
    [SerializeField] protected SpriteRenderer spriteRenderer;
    [SerializeField] protected SpriteRenderer damageSpriteRenderer;

    protected int life;
    protected bool isRemove;
    protected int x;
    protected int height;
    protected int baseHeight;

    private Collider2D blockCollider;
    private Coroutine damageCoroutine;

    public Transform myTransform { get; private set; }
    public int Index { get; protected set; }
    public int Height => height;
    public TileType TT { get; set; }
    public bool IsRemove => isRemove;

    public int Life
    {
        get { return life; }
        set { life = value; }
    }

    void Awake()
    {
        myTransform = transform;
        blockCollider = GetComponent<Collider2D>();
    }

    /// <summary>
    /// A block taken again from the pool starts out on the board.
    /// </summary>
    void OnEnable()
    {
        isRemove = false;
    }

    /// <summary>
    /// Scales like Ball (camSize / 5.68, at most 1) and keeps the cell; rows above 7 stay hidden
    /// until they move into view.
    /// </summary>
    public virtual void Init(float camSize, int index, int x, int height)
    {
        float value = camSize / 5.68f;
        if (value > 1.0f)
        {
            value = 1.0f;
        }

        myTransform.localScale = Vector3.one * value;

        Index       = index;
        this.x      = x;
        this.height = height;
        baseHeight  = height;
        isRemove    = false;

        if (damageSpriteRenderer != null)
        {
            damageSpriteRenderer.gameObject.SetActive(false);
            damageSpriteRenderer.color = Color.white;
        }

        if (height > 7)
        {
            Hide();
        }
        else
        {
            Show();
        }
    }

    /// <summary>
    /// A brick needs at least one life.
    /// </summary>
    public virtual void SetInfo()
    {
        if (life < 1)
        {
            life = 1;
        }
    }

    public virtual void SetSprite(int index)
    {
        string spriteName = string.Format("obj_{0}", ((TileType)index).ToString().ToLower());
        spriteRenderer.sprite = Singleton<BNB.SpriteManager>.Instance.GetSprite(spriteName);
    }

    public void ChangeOrderInLayer(int order)
    {
        spriteRenderer.sortingOrder = order;
        if (damageSpriteRenderer != null)
        {
            damageSpriteRenderer.sortingOrder = order + 1;
        }
    }

    /// <summary>
    /// Takes the shot's damage (2 while boosted) and flashes; Infinity blocks only flash. At no life
    /// the block is removed.
    /// </summary>
    public virtual void HitBlock()
    {
        if (isRemove)
        {
            return;
        }

        int damage = Singleton<GameManager>.Instance.OnHitBlock();

        if (damageSpriteRenderer != null)
        {
            if (damageCoroutine != null)
            {
                StopCoroutine(damageCoroutine);
            }
            damageCoroutine = StartCoroutine(CoDamage());
        }

        if (TT == TileType.Infinity)
        {
            return;
        }

        life -= damage;
        if (life <= 0)
        {
            life = 0;
            RemoveBlock();
        }
    }

    public virtual void OnCollistion(Collision2D collision)
    {
        HitBlock();
    }

    public virtual void OnTrigger(Collider2D collider)
    {
    }

    /// <summary>
    /// Marks the block removed; GameManager hides it and scores a brick.
    /// </summary>
    public void RemoveBlock()
    {
        if (isRemove)
        {
            return;
        }

        isRemove = true;
        Singleton<GameManager>.Instance.RemoveBlock(this);
    }

    /// <summary>
    /// One row down, one cell (0.58 times the block's scale) lower; shown once at row 7 or below.
    /// </summary>
    public virtual void MoveDown()
    {
        height--;
        Index = (height + 5) * Singleton<GameManager>.Instance.Width + x;

        myTransform.DOMoveY(myTransform.position.y - 0.58f * myTransform.localScale.y, 0.2f);

        if (height <= 7 && !isRemove)
        {
            Show();
        }
    }

    public virtual void Hide()
    {
        spriteRenderer.enabled = false;
        if (damageSpriteRenderer != null)
        {
            damageSpriteRenderer.gameObject.SetActive(false);
        }
        if (blockCollider != null)
        {
            blockCollider.enabled = false;
        }
    }

    public virtual void Show()
    {
        spriteRenderer.enabled = true;
        if (blockCollider != null)
        {
            blockCollider.enabled = true;
        }
    }

    /// <summary>
    /// Brings the block back with the life it had before the shot; -1 means it had none then.
    /// </summary>
    public void Undo(int prevLife)
    {
        if (prevLife < 0)
        {
            return;
        }

        life     = prevLife;
        isRemove = false;

        if (height <= 7)
        {
            Show();
        }
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        OnCollistion(collision);
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        OnTrigger(collider);
    }

    IEnumerator CoDamage()
    {
        damageSpriteRenderer.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.1f);
        damageSpriteRenderer.gameObject.SetActive(false);
        damageCoroutine = null;
    }
}
