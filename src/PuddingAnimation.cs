using UnityEngine;

/// <summary>
/// Wobbles its object's scale like a pudding while enabled; the scale comes back when disabled.
/// </summary>
public class PuddingAnimation : MonoBehaviour
{
    [SerializeField]
    private float amount = 0.06f;
    [SerializeField]
    private float speed = 6f;

    private Transform myTransform;
    private Vector3 baseScale;
    private bool isWobbling;
    private float elapsed;

    private void Update()
    {
        // The scale is taken at the first Update after enabling, once every Awake has set it up.
        if (!isWobbling)
        {
            myTransform = transform;
            baseScale = myTransform.localScale;
            elapsed = 0f;
            isWobbling = true;
        }

        elapsed += Time.deltaTime;
        // Width and height swing in opposite directions, so the volume looks kept.
        float wave = Mathf.Sin(elapsed * speed) * amount;
        myTransform.localScale = new Vector3(baseScale.x * (1f + wave), baseScale.y * (1f - wave), baseScale.z);
    }

    private void OnDisable()
    {
        if (!isWobbling) return;

        myTransform.localScale = baseScale;
        isWobbling = false;
    }
}
