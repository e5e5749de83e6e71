/*
 * Block that fills the booster gauge when a ball passes through it. It registers a theme tint
 * handler in SetInfo and unregisters it on both removal paths, when it is picked up or when it
 * moves down to height -5. Init scales it like a ball, records its grid position and shows it only
 * when its height is 7 or below.
 */
using UnityEngine;
using Alpha;

public class BoosterBlock : CBlock
{
    public override void SetInfo()
    {
        life        = 1;        
        ColorThemeHandler.AddController(ChangeColorTheme);
    }

    /// <summary>
    /// Overrides the base Init.
    /// </summary>
    public override void Init(float camSize, int index, int x, int height)
    {
        // Same camera-size scaling as Ball.Init: camSize / 5.68, capped at 1.
        float value = camSize / 5.68f;
        if (value > 1.0f)
        {
            value = 1.0f;
        }

        myTransform.localScale = Vector3.one * value;

        Index           = index;
        this.x          = x;
        this.height     = height;
        // The starting height is kept as the reference height.
        baseHeight      = height;        

        // The damage overlay is reset to hidden and white for blocks that have one.
        if (damageSpriteRenderer != null)
        {
            damageSpriteRenderer.gameObject.SetActive(false);
            Color color = Color.white;
            damageSpriteRenderer.color = color;
        }

        ChangeColorTheme(ColorThemeHandler.GetColorTheme());

        
        // Blocks above height 7 are created hidden.
        if(height > 7)
        {
            Hide();
        }
        else
        {
            Show();
        }
    }

    public override void HitBlock()
    {
        return;
    }

    public override void OnCollistion(Collision2D collision)
    {
        return;
    }

    public override void OnTrigger(Collider2D collider)
    {
        if (isRemove)
        {
            return;
        }

        // Set first so a second trigger in the same contact cannot fill the gauge twice.
        isRemove = true;
        APSound.Play("powerget");
        Singleton<GameManager>.Instance.boosterHandler.UpdateGauge();
        // Takes a pooled pickup effect and places it where this block was.
        BoosterItem boosterItem = Singleton<ObjectPoolManager>.Instance.GetObject<BoosterItem>("BoosterItemGet");
        boosterItem.Init(myTransform.position);
        ColorThemeHandler.RemoveController(ChangeColorTheme);
        Singleton<GameManager>.Instance.RemoveBlock(this);
    }

    public override void MoveDown()
    {
        base.MoveDown();
        if(Height == -5)
        {
            isRemove = true;            
            ColorThemeHandler.RemoveController(ChangeColorTheme);
            Singleton<GameManager>.Instance.RemoveBlock(this);
        }
    }

    /// <summary>
    /// Fixed tint on DAY and untinted white otherwise, the same values a booster Ball uses.
    /// </summary>
    void ChangeColorTheme(COLORTHEME colortheme)
    {
        if (colortheme == COLORTHEME.DAY)
        {
            this.spriteRenderer.color = new Color(255f / 255f, 196f / 255f, 90f / 255f);
        }
        else
        {
            this.spriteRenderer.color = Color.white;
        }
    }
}
