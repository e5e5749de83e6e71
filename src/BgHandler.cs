/*
 * Sizes four 0.1-thick walls to the camera view from its top-left world corner.
 */
using UnityEngine;

public class BgHandler : MonoBehaviour
{
    [SerializeField] Camera camera;
    [SerializeField] BoxCollider2D[] collider2Ds;

    void Start()
    {
        SetColliders();
    }

    /// <summary>
    /// Entries 0 and 1 span the width and entries 2 and 3 span the height. For example, a corner at
    /// (-2.8, 5) gives 5.6×0.1 and 0.1×10, which covers the view when the camera is centred on the
    /// origin.
    /// </summary>
    void SetColliders()
    {
        float wallWidth = 0.1f;
        Vector3 leftTopCorner = camera.ScreenToWorldPoint(new Vector3(0, camera.pixelHeight, camera.nearClipPlane));
        collider2Ds[0].size = new Vector2(Mathf.Abs(leftTopCorner.x) * 2, wallWidth);
        collider2Ds[1].size = new Vector2(Mathf.Abs(leftTopCorner.x) * 2, wallWidth);
        collider2Ds[2].size = new Vector2(wallWidth, Mathf.Abs(leftTopCorner.y) * 2);
        collider2Ds[3].size = new Vector2(wallWidth, Mathf.Abs(leftTopCorner.y) * 2);
    }
}
