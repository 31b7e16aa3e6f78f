/*
 * Added at runtime to the promo canvas root. On portrait screens taller than 1.8:1 it shrinks and
 * shifts the root rect to leave padding at the top and bottom, and makes the parent CanvasScaler
 * match width. Landscape screens log an error and change nothing, and ratios from 1 to 1.8 are
 * left as they are.
 */
using UnityEngine;
using UnityEngine.UI;

public class CrossPromoiPhoneXAdjustment : MonoBehaviour {

    
    void Awake()
    {
        // 451 pixels off the top for the iPhone X from 2732
        // makes for a 207 pixel adjustment for popups, relatively consistent across any resolution (enough to not overlap camera padding)
        // 2000 = 145
        // 2400 = 175

        float ratio = (float)Screen.height / (float)Screen.width;

        // Example: 1080×1920 gives 1.78 and is left alone; 1125×2436 gives 2.17 and is adjusted.
        if (ratio < 1)
        {
            Debug.LogError("Not made to handle landscape orientation!");
            return;
        }

        // 1.777 = 1920x1080 or 1280x720 standard 16:9 resolutions
        // iphone 7 with 750x1334 is 1.77733333333
        // iphone X is 1125 by 2436, which is 2.1666666666666
        if (ratio > 1.8f)
        {
            float pagePaddingVertical = 50;
            float underpixelPaddingBottom = 80;
            // default: cameraPadding = 100; i.e, how much of the UI is allocated to the camera
            // default: a 0.5 scale factor on the heart UI would roughly equal 106 per a reference of 2000 pixels (or .212% on a 2400 height resolution)
            // default: RectTransform sizedelta would be... sizeDelta = new Vector2(0, -206);

            RectTransform trans = GetComponent<RectTransform>();
            // GetComponentInParent also checks this GameObject, so a Canvas on the root itself is
            // found.
            Canvas canvasParent = transform.GetComponentInParent<Canvas>();
            CanvasScaler canvasScaler = canvasParent.transform.GetComponent<CanvasScaler>();
            Vector2 canvasRef = canvasScaler.referenceResolution;
                        
            // With anchors stretched over the parent, height shrinks by 130 split 65 top and 65
            // bottom, and the +15 shift turns that into 50 at the top and 80 at the bottom.
            trans.sizeDelta = new Vector2(0, -(underpixelPaddingBottom + pagePaddingVertical));
            trans.anchoredPosition = new Vector3(0, (underpixelPaddingBottom - pagePaddingVertical) * 0.5f, 0);

            // 1:THIS ADJUSTMENT DOESN'T AFFECT ANY OTHER BACKGROUND LAYERS, ONLY HAS AN EFFECT ON THIS EXACT RECT
            // 2:THIS ADJUSTMENT IS DONE AT RUNTIME, THUS IT NEVER EFFECTS ANYTHING AT EDIT TIME
            // a:make adjustment if resolution is too thin (set scaling matching bth for width and height)
            canvasScaler.matchWidthOrHeight = 0.0f;
            canvasScaler.referenceResolution = new Vector2(canvasRef.x, canvasRef.y);
        }

        
    }	
}
