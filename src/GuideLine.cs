/*
 * Draws an aiming preview from pooled Guide dots. Each update first releases the previous dots. It
 * then places new dots 0.15 apart along the aim, with a ball-image dot at each hit point.
 * UpdateGuideLine casts once against the BG layer and draws one bounce followed by a six-dot tail.
 * UpdateGuideLineGoldenAim casts against the BG and Default layers for up to three bounces, stops
 * at a collider named "down", and records the whole path before drawing it. Dot scale follows the
 * camera's orthographic size.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuideLine : MonoBehaviour
{
    [SerializeField]
    private Camera camera;
    private Transform myTransform;
    /// <summary>
    /// Holds every dot taken from the pool for the current preview; Init gives them all back before
    /// a redraw.
    /// </summary>
    private List<GameObject> guideList = new List<GameObject>();

    public bool IsGoldenAim { get; private set; }
    private void Awake()
    {
        myTransform = transform;
    }

    public void Init()
    {
        for (int i = 0; i < guideList.Count; i++)
        {
            Alpha.Singleton<ObjectPoolManager>.Instance.Release(guideList[i]);
        }
        guideList.Clear();
        // Nothing in this class sets IsGoldenAim to true; Init only clears it.
        IsGoldenAim = false;
    }

    public void UpdateGuideLineGoldenAim(Vector3 ballPos, Vector3 _dir)
    {
        // Clearing first makes each call replace the preview instead of adding to it.
        Init();
        Vector3 initialPos = new Vector3(ballPos.x, ballPos.y, 20f);
        float distance = 0.15f;

        // Dots scale with camera zoom: an orthographic size of 2.84 gives 0.5, and any size of
        // 5.68 or more gives the full scale of 1.
        float camSize = camera.orthographicSize / 5.68f;
        if (camSize > 1f)
        {
            camSize = 1f;
        }

        RaycastHit2D hit;
        Vector2 origin = new Vector2(initialPos.x, initialPos.y);
        Vector2 goal = new Vector2(initialPos.x + _dir.x * distance * 100, initialPos.y + _dir.y * distance * 100);
        // This first linecast, 15 units long, only seeds hit, so the loop can tell which collider
        // it bounced off last.
        hit = Physics2D.Linecast(origin, goal, 1 << LayerMask.NameToLayer("BG") | 1 << LayerMask.NameToLayer("Default"));
        GameObject child = null;
        Guide guide = null;
        Vector3 t = Vector3.zero;
        // pos holds pairs: even indices are points (the start, then each bounce point at z 20),
        // and odd indices are the direction leaving that point. A path with two bounces has six
        // entries.
        List<Vector3> pos = new List<Vector3>();
        pos.Add(initialPos);
        pos.Add(_dir);
        int index = 0;
        bool meetDown = false;
        // At most three casts are made, so the path has at most three bounces; reaching a collider
        // named "down" ends it early without adding that point.
        for (int i = 0; i < 3; i++)
        {
            if (meetDown == true)
                break;

            RaycastHit2D[] list = Physics2D.RaycastAll(origin, _dir, 100f, 1 << LayerMask.NameToLayer("BG") | 1 << LayerMask.NameToLayer("Default"));

            for (int j = 0; j < list.Length; j++)
            {
                // After the first cast, the collider just bounced off is skipped, so the new ray,
                // which starts on its surface, does not bounce off it again.
                if (list[j].collider == hit.collider && i != 0)
                    continue;

                if (list[j].collider.isTrigger == true)
                    continue;

                if (list[j].collider.name.Equals("down"))
                {
                    meetDown = true;
                    break;
                }

                if (list[j] != null && list[j].collider != null)
                {
                    t = new Vector3(list[j].point.x, list[j].point.y, 20f);
                    pos.Add(t);
                    // Reflection keeps the direction's length, so the step size stays the same
                    // after each bounce.
                    _dir = Vector3.Reflect(_dir, list[j].normal);
                    pos.Add(_dir);

                    origin = new Vector2(t.x, t.y);
                    goal = new Vector2(t.x + _dir.x * distance * 100, t.y + _dir.y * distance * 100);
                    hit = list[j];
                    index++;
                    break;
                }
            }

        }

        // Walks the segments: p is a point, p+1 is the direction leaving it, and p+2 is the next
        // point. With no bounce, pos has only two entries and this loop draws nothing.
        for (int p = 0; p < pos.Count - 2; p += 2)
        {
            ballPos = pos[p];

            Vector3 diff1 = pos[p + 2] - pos[p];
            float diffSqrMagnitude1 = diff1.sqrMagnitude;
            child = Alpha.Singleton<ObjectPoolManager>.Instance.GetObject("Guide");
            guide = child.GetComponent<Guide>();

            child.transform.position = pos[p + 2];
            child.transform.localScale = Vector3.one * camSize;
            guide.SetImage(true);
            guideList.Add(child);

            // Steps 0.15 along the direction (0.15 units for a unit vector) and stops before
            // reaching the segment end, with a cap of 100 dots. Comparing squared lengths avoids a
            // square root. A 0.5-unit segment gets dots at 0.15, 0.30 and 0.45, and the step to
            // 0.60 breaks.
            for (int i = 0; i < 100; i++)
            {
                Vector3 tempBallPos = ballPos + distance * pos[p + 1];
                tempBallPos.z = 20f;

                Vector3 diff2 = (tempBallPos) - pos[p];
                float diffSqrMagnitude2 = diff2.sqrMagnitude;

                if (diffSqrMagnitude2 >= diffSqrMagnitude1)
                {
                    break;
                }

                child = Alpha.Singleton<ObjectPoolManager>.Instance.GetObject("Guide");
                guide = child.GetComponent<Guide>();

                child.transform.position = tempBallPos;
                child.transform.localScale = Vector3.one * camSize;
                guide.SetImage(false);
                guideList.Add(child);

                ballPos = tempBallPos;
            }
        }

        // The tail starts from the last bounce point along the direction leaving it.
        _dir = pos[pos.Count - 1];
        initialPos = pos[pos.Count - 2];
        // The tail is six dots 0.15 apart; with no bounce found, it starts at the ball itself.
        for (int i = 0; i < 6; i++)
        {
            Vector3 tempBallPos = initialPos + distance * _dir;
            tempBallPos.z = 20f;
            child = Alpha.Singleton<ObjectPoolManager>.Instance.GetObject("Guide");
            guide = child.GetComponent<Guide>();

            child.transform.position = tempBallPos;
            child.transform.localScale = Vector3.one * camSize;
            guide.SetImage(false);
            guideList.Add(child);

            initialPos = tempBallPos;
        }
    }

    public void UpdateGuideLine(Vector3 ballPos, Vector3 _dir)
    {
        Init();
        Vector3 initialPos = new Vector3(ballPos.x, ballPos.y, 20f);
        float distance = 0.15f;

        float camSize = camera.orthographicSize / 5.68f;
         if (camSize > 1f)
         {
            camSize = 1f;
         }
        RaycastHit2D hit;
        Vector2 origin = new Vector2(initialPos.x, initialPos.y);
        Vector2 goal = new Vector2(initialPos.x + _dir.x * distance * 100, initialPos.y + _dir.y * distance * 100);
        // Only the BG layer is tested, over 15 units; when nothing is hit, no dots are drawn at
        // all.
        hit = Physics2D.Linecast(origin, goal, 1 << LayerMask.NameToLayer("BG"));
        GameObject child = null;
        Guide guide = null;
        Vector3 t = Vector3.zero;

        if (hit != null && hit.collider != null)
        {
            // The marker is moved slightly toward the world origin: y is scaled by 0.98 on the
            // collider named "up", and x by 0.97 otherwise. A hit at x 2.5 lands at 2.425.
            if(hit.collider.name.Equals("up"))
            {
                t = new Vector3(hit.point.x, hit.point.y * 0.98f, 20f);
            }
            else
            {
                t = new Vector3(hit.point.x * 0.97f, hit.point.y, 20f);
            }
            // Segment length is measured from the start to the adjusted point, so the dots stop
            // short of the marker, not the raw hit.
            Vector3 diff1 = t - initialPos;
            float diffSqrMagnitude1 = diff1.sqrMagnitude;
            child = Alpha.Singleton<ObjectPoolManager>.Instance.GetObject("Guide");
            guide = child.GetComponent<Guide>();

            child.transform.position = t;
            child.transform.localScale = Vector3.one * camSize;
            guide.SetImage(true);
            guideList.Add(child);

            for (int i = 0; i < 100; i++)
            {
                Vector3 tempBallPos = ballPos + distance * _dir;
                tempBallPos.z = 20f;
                Vector3 diff2 = tempBallPos - initialPos;
                float diffSqrMagnitude2 = diff2.sqrMagnitude;

                if (diffSqrMagnitude2 >= diffSqrMagnitude1)
                {
                    break;
                }

                child = Alpha.Singleton<ObjectPoolManager>.Instance.GetObject("Guide");
                guide = child.GetComponent<Guide>();

                child.transform.position = tempBallPos;
                child.transform.localScale = Vector3.one * camSize;
                guide.SetImage(false);
                guideList.Add(child);

                ballPos = tempBallPos;
            }

            // The reflected direction starts the six-dot tail at the adjusted point t, not at the
            // raw hit point.
            _dir = Vector3.Reflect(_dir, hit.normal);

            for (int i = 0; i < 6; i++)
            {
                Vector3 tempBallPos = t + distance * _dir;
                tempBallPos.z = 20f;
                child = Alpha.Singleton<ObjectPoolManager>.Instance.GetObject("Guide");
                guide = child.GetComponent<Guide>();

                child.transform.position = tempBallPos;
                child.transform.localScale = Vector3.one * camSize;
                guide.SetImage(false);
                guideList.Add(child);

                t = tempBallPos;
            }
        }
    }
}
