/*
 * One item of a ScrollShrink list (a store tile under the scroll content). ScrollShrink reads the
 * item's position through rectTransform and calls SetScale every frame with 0.5-1 depending on how
 * far the item is from the viewport's centre; the scale multiplies the scale the target had at
 * start, so an item authored at another scale keeps its proportions.
 */
using UnityEngine;

public class ScrollShrinkItem : MonoBehaviour
{
    [Header("Scaled Transform (this object when empty)")]
    [SerializeField]
    private Transform scaleTarget;

    private RectTransform cachedRectTransform;
    private Vector3 baseScale;
    private bool baseScaleCached;

    public RectTransform rectTransform
    {
        get
        {
            if (cachedRectTransform == null)
            {
                cachedRectTransform = transform as RectTransform;
            }

            return cachedRectTransform;
        }
    }

    private Transform ScaleTarget
    {
        get { return scaleTarget != null ? scaleTarget : transform; }
    }

    private void Awake()
    {
        CacheBaseScale();
    }

    public void SetScale(float _scale)
    {
        CacheBaseScale();
        ScaleTarget.localScale = baseScale * _scale;
    }

    private void CacheBaseScale()
    {
        if (baseScaleCached)
        {
            return;
        }

        baseScale = ScaleTarget.localScale;
        baseScaleCached = true;
    }
}
