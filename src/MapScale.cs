/*
 * Zooms the first grandchild of the ScrollRect's transform, either with a two-finger pinch or with
 * the Q (enlarge) and E (shrink) keys, and keeps the scale within 0.6–1.1. The pinch scale follows
 * the change in finger spread each frame. The keys step keyScale by 0.06 on a timer. The content's
 * local position is multiplied by the same factor as the scale, so its offset grows and shrinks
 * with it.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapScale : MonoBehaviour
{
    float lastDistance;
    float twoTouchDistance;

    /// <summary>
    /// Starts at 0.9, which lies in the upper band between scaleMid and scaleMax.
    /// </summary>
    float keyScale = 0.9f;

    Vector2 firstTouch = Vector3.zero;
    Vector2 secondTouch = Vector3.zero;

    private RectTransform content;
    private const float scaleSpeed = 0.06f;

    private bool scaleBig = false;
    private bool scaleSmall = false;
    private float scaleTime;
    private const float defaultScaleTime = 0.02f;
    private const float scaleMin = 0.6f;
    private const float scaleMax = 1.1f;
    /// <summary>
    /// A key press starts a run that keeps stepping after the key is released, until keyScale
    /// reaches 0.8 or the end it is heading to. If the key is still held, the next run starts from
    /// there.
    /// </summary>
    private const float scaleMid = 0.8f;

    private bool isTwoTouch = false;

    public ScrollRect scrollRect;

    #region 生命周期函数

    // Start is called before the first frame update
    void Start()
    {
        scaleTime = defaultScaleTime;
    }

    // Update is called once per frame
    void Update()
    {
        // With two touches down, ScrollRect dragging is turned off so the pinch is not also read
        // as a scroll.
        if (Input.touchCount > 1)
        {

            scrollRect.horizontal = false;
            scrollRect.vertical = false;

            // The baseline spread is taken only when the second touch begins, so scaling follows
            // finger movement from that moment on.
            if (Input.GetTouch(1).phase == TouchPhase.Began)
            {
                isTwoTouch = true;
                firstTouch = Input.touches[0].position;
                secondTouch = Input.touches[1].position;

                lastDistance = Vector2.Distance(firstTouch, secondTouch);
            }

            if (isTwoTouch)
            {
                content = scrollRect.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>();

                firstTouch = Input.touches[0].position;
                secondTouch = Input.touches[1].position;

                twoTouchDistance = Vector2.Distance(firstTouch, secondTouch);

                Vector3 currentScale = new Vector3(content.localScale.x, content.localScale.y, 1);

                // The change in spread, in pixels, divided by 1000 is the scale delta: fingers
                // moving 50 pixels further apart give p = 0.05, which turns 0.9 into 0.95.
                float p = (twoTouchDistance - lastDistance) / 1000;

                Vector3 scaleChange = new Vector3(p, p, 0);
                content.localScale = currentScale + scaleChange;
                content.localScale = new Vector3(Mathf.Clamp(content.localScale.x, scaleMin, scaleMax), Mathf.Clamp(content.localScale.y, scaleMin, scaleMax), 1);

                lastDistance = twoTouchDistance;

                // Position is scaled only while the scale is strictly inside the range, so a pinch
                // held against a limit stops shifting the content.
                if (content.localScale.x < scaleMax && content.localScale.x > scaleMin)
                {
                    content.localPosition = new Vector3(content.localPosition.x * (1 + p), content.localPosition.y * (1 + p), 0);
                }
            }

            if (Input.GetTouch(1).phase == TouchPhase.Ended)
            {
                isTwoTouch = false;
                firstTouch = Vector3.zero;
                secondTouch = Vector3.zero;
            }
        }
        else{
            scrollRect.horizontal = true;
            scrollRect.vertical = true;
        }

        // Q starts a run only if keyScale is not already at the maximum and no shrink run is
        // active; the E check below mirrors this.
        if (Input.GetKey(KeyCode.Q) && keyScale != scaleMax && !scaleSmall)
        {
            scaleBig = true;
            content = scrollRect.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>();
        }

        if (Input.GetKey(KeyCode.E) && keyScale != scaleMin && !scaleBig)
        {
            scaleSmall = true;
            content = scrollRect.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>();
        }



        // keyScale is separate from the pinch scale, so a key step resumes from the last
        // key-driven value, which starts at 0.9.
        if (scaleBig)
        {
            // Countdown between steps: at 60 frames per second it goes 0.02, then 0.0033, then
            // below zero, so a step lands about every second frame.
            if (scaleTime > 0)
            {
                scaleTime -= Time.deltaTime;
            }

            if (scaleTime <= 0)
            {
                // Lower band: the clamp to 0.8 makes the run end exactly at scaleMid, and the
                // equality check below relies on that.
                if (keyScale >= scaleMin && keyScale < scaleMid)
                {
                    keyScale += scaleSpeed;
                    keyScale = Mathf.Clamp(keyScale, scaleMin, scaleMid);
                    content.localScale = new Vector3(keyScale, keyScale, 1);

                    content.localPosition = new Vector3(content.localPosition.x * (1 + scaleSpeed), content.localPosition.y * (1 + scaleSpeed), 0);
                    scaleTime = defaultScaleTime;

                    if (keyScale == scaleMid)
                    {
                        scaleBig = false;
                    }
                }
                else if (keyScale >= scaleMid && keyScale < scaleMax)
                {
                    // Upper band, for example from 0.9: 0.96, 1.02, 1.08, then 1.14 clamped to
                    // 1.1, which ends the run.
                    keyScale += scaleSpeed;
                    keyScale = Mathf.Clamp(keyScale, scaleMid, scaleMax);
                    content.localScale = new Vector3(keyScale, keyScale, 1);

                    content.localPosition = new Vector3(content.localPosition.x * (1 + scaleSpeed), content.localPosition.y * (1 + scaleSpeed), 0);
                    scaleTime = defaultScaleTime;

                    if (keyScale == scaleMax)
                    {
                        scaleBig = false;
                    }
                }
            }

        }

        if (scaleSmall)
        {
            if (scaleTime > 0)
            {
                scaleTime -= Time.deltaTime;
            }

            if (scaleTime <= 0)
            {

                // Mirrors the enlarge logic: shrinking from 1.1 ends a run at 0.8, and the next
                // run ends at 0.6, with the position multiplied by 0.94 on each step.
                if (keyScale > scaleMin && keyScale <= scaleMid)
                {
                    keyScale -= scaleSpeed;
                    keyScale = Mathf.Clamp(keyScale, scaleMin, scaleMid);
                    content.localScale = new Vector3(keyScale, keyScale, 1);

                    content.localPosition = new Vector3(content.localPosition.x * (1 - scaleSpeed), content.localPosition.y * (1 - scaleSpeed), 0);
                    scaleTime = defaultScaleTime;

                    if (keyScale == scaleMin)
                    {
                        scaleSmall = false;
                    }
                }
                else if (keyScale > scaleMid && keyScale <= scaleMax)
                {
                    keyScale -= scaleSpeed;
                    keyScale = Mathf.Clamp(keyScale, scaleMid, scaleMax);
                    content.localScale = new Vector3(keyScale, keyScale, 1);

                    content.localPosition = new Vector3(content.localPosition.x * (1 - scaleSpeed), content.localPosition.y * (1 - scaleSpeed), 0);
                    scaleTime = defaultScaleTime;

                    if (keyScale == scaleMid)
                    {
                        scaleSmall = false;
                    }
                }
            }
        }
    }

    #endregion

    #region 函数

    #endregion
}
