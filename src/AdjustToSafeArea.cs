/*
 * Insets a RectTransform once at start by half the gap between the screen safe area origin and its
 * own anchored position.
 */
using UnityEngine;

public class AdjustToSafeArea : MonoBehaviour
{
    public float xOffset = -1;

    private RectTransform rect;
    private Vector2 oriPos;

    private float diffX;
    private float diffY;

    void Start()
    {
        Rect r = Screen.safeArea;
        rect = GetComponent<RectTransform>();
        oriPos = rect.anchoredPosition;


        // Example: a safe area x of 88 and an anchored x of 0 give diffX 44.
        diffX = Mathf.Abs(r.position.x - oriPos.x) / 2.0f;
        diffY = Mathf.Abs(r.position.y - oriPos.y) / 2.0f;
        
        
        GetComponent<RectTransform>().anchoredPosition = new Vector3(oriPos.x + diffX, oriPos.y );

        SetRect(GetComponent<RectTransform>(), oriPos.x + diffX, oriPos.y+ diffY, diffX, diffY);
    }

    void Update()
    {
    }
    
    public static void SetRect(RectTransform trs, float left, float top, float right, float bottom)
    {
        // offsetMin holds the left and bottom insets; offsetMax is negated so the right and top
        // edges move inward.
        trs.offsetMin = new Vector2(left, bottom);
        trs.offsetMax = new Vector2(-right, -top);
    }
}
