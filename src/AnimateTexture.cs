// Handles scriptable object AnimatedTextureData for any arbitrary animated texture. Initializes in Start() with an AnimatedTextureData parameterization
using UnityEngine;
using UnityEngine.UI;

// Creates an asset menu item
[CreateAssetMenu(fileName = "AnimationData", menuName = "AnimatedTextureObject", order = 2)]
public class AnimatedTextureData : ScriptableObject
{
    //Texture2D containing the animated frames. Needs to have the correct width and height to match the grid defined by xFrames and yFrames
    public Texture Texture;

    //framerate supplied in frames per second (frame rate of 12 = 12 frames a second)
    public float frameRate;

    //number of columns in the texture grid
    public int xFrames;

    //number of rows in the texture grid
    public int yFrames;

    // total number of frames in the animation; shoudl be less than or equal to xFrames * yFrames
    public int FrameCount;
}

/// <summary>
/// Plays a sprite sheet on a RawImage by moving a fixed-size uvRect across the frame grid;
/// InitTextureData must run before Enable, because Update reads gifParams and frameTime once active
/// is true.
/// </summary>
public class AnimateTexture : MonoBehaviour
{
    private float timer;
    private int xIndex = 0;
    private int yIndex = 0;
    private float frameTime;
    private int currentFrame;
    private AnimatedTextureData gifParams;

    /// <summary>
    /// Reused every frame: its width and height are set once in InitTextureData, and only x and y
    /// change in Update.
    /// </summary>
    private Rect UVRect = new Rect();
    public RawImage image;
    private bool active;

    /// <summary>
    /// Falls back to a RawImage on the same GameObject when none was assigned in the inspector.
    /// </summary>
    public RawImage Image
    {
        get
        {
            if (image == null)
            {
                image = GetComponent<RawImage>();
            }
            return image;
        }
    }
    
    // Gifs parameterized from a scriptable object 
    public void InitTextureData(AnimatedTextureData _data)
    {
        gifParams = _data;
        Image.texture = gifParams.Texture;
        
        // Seconds per frame, e.g. frameRate 12 gives about 0.083 s.
        frameTime = 1 / gifParams.frameRate;
        // One cell of the grid in UV units, e.g. xFrames 4 and yFrames 3 give a 0.25 × 0.333 rect.
        UVRect.width = 1f / gifParams.xFrames;
        UVRect.height = 1f / gifParams.yFrames;
        Image.uvRect = UVRect;
        timer = 0;
    }

    // show
    public void Enable()
    {
        Image.enabled = true;
        // White removes any tint so the sheet shows its own colours.
        Image.color = Color.white;
        active = true;
    }

    // hide
    public void Disable()
    {
        Image.enabled = false;
        active = false;
    }

    private void Update()
    {
        if (active)
        {
            timer += Time.deltaTime;
            if (timer > frameTime)
            {
                // Subtracting instead of zeroing keeps the leftover time, but at most one frame
                // advances per Update even when deltaTime spans several frames.
                timer -= frameTime;
                currentFrame++;
                // Wrapping at FrameCount rather than xFrames * yFrames skips unused cells at the
                // end of the sheet.
                if (currentFrame >= gifParams.FrameCount)
                {
                    currentFrame = 0;
                }
                // Example with xFrames 4, yFrames 3, frame 6: xIndex 2, yIndex 1, x = 0.5, y = (3
                // − 1 − 1) / 3 ≈ 0.333.
                xIndex = currentFrame % gifParams.xFrames;
                yIndex = (currentFrame / gifParams.xFrames) % gifParams.yFrames;
                float x = (float)xIndex / gifParams.xFrames;
                // Rows are counted from the top of the sheet while UV y starts at the bottom, so
                // the row index is flipped.
                float y = ((gifParams.yFrames - 1 - yIndex)) * (1f / gifParams.yFrames);
                UVRect.x = x;
                UVRect.y = y;
                Image.uvRect = UVRect;

            }
        }
    }
}
