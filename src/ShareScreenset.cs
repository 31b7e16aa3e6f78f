/*
 * Renders a dedicated camera into a square texture that shows the current score and the selected
 * character, for sharing. TakeScreenShot updates the score label, spawns the character art under
 * characterParent and renders once into a temporary RenderTexture. It then copies the result into
 * a new Texture2D that the caller owns and must destroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShareScreenSet : MonoBehaviour 
{
    public static ShareScreenSet Inst { get; private set; }

    public Camera cam;
    public Text scoreText;
    public Transform characterParent;

    void Awake()
    {
        // Each Awake overwrites Inst, so the last instance to wake is the one used.
        Inst = this;
    }

    public Texture2D TakeScreenShot()
    {
        scoreText.text = GameManager.Instance.CurrentScore + "m";

        var charObj = Instantiate(DataManager.characterData[SaveData.GetCurrentCharacterString()].artObj.gameObject, characterParent, false);
        IcyUtils.ChangeLayersRecursively(charObj, 11);
        characterParent.gameObject.SetActive(true);

        CharacterArt artObj = charObj.GetComponent<CharacterArt>();
        artObj.PlayAnim(artObj.animator, "Idle");
        artObj.torchMesh.gameObject.SetActive(false);

        // Destroy takes effect at the end of the frame, so the character is still present for
        // cam.Render below.
        Destroy(charObj);

        // The side length equals the screen width, so a 1080 pixel wide screen gives a 1080 by
        // 1080 image.
        var squareSize = Screen.width;

        cam.rect = new Rect(0, 0, squareSize, squareSize);
        RenderTexture rt = new RenderTexture(squareSize, squareSize, 24);
        RenderTexture.active = rt;

        var oldFov = cam.fieldOfView;

        cam.targetTexture = rt;
        cam.Render();
        cam.targetTexture = null;

        cam.fieldOfView = oldFov;

        Texture2D screenShot = new Texture2D(squareSize, squareSize, TextureFormat.ARGB32, false);
        // ReadPixels copies from RenderTexture.active, which is why rt was made active above.
        screenShot.ReadPixels(new Rect(0, 0, squareSize, squareSize), 0, 0);
        screenShot.Apply();

        Destroy(rt);
        return screenShot;
    }
}
