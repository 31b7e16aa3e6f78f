/*
 * Static helpers that reduce the screen resolution.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class LowEndDevice : MonoBehaviour
{
	public LowEndDevice()
	{
	}

	public static bool IsLowEnd()
	{

		return true;
	}

	public static void SetResolution (float _multiplier)
	{
		// Scales the current size, so a 1080×1920 screen at 0.5 becomes 540×960, fullscreen at 60
		// Hz.
		Screen.SetResolution( (int)(Screen.width * _multiplier), (int)(Screen.height * _multiplier), true, 60 );
	}

	public static void DownRes()
	{
		// Screen.dpi is 0 where the platform cannot tell it.
		if (Screen.dpi <= 0f) return;

		// Below 300 dpi the target is 140, otherwise 280.
		Vector2 resolution = DpiToResolution((Screen.dpi < 300f ? 140f : 280f));

		Screen.SetResolution( (int)resolution.x, (int)resolution.y, true, 60);
	}

	public static float PhysicalScreenSize
	{
		get
		{
			// Diagonal in pixels divided by dots per inch gives the diagonal in inches.
			return Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height) / Screen.dpi;
		}
	}

	public static Vector2 DpiToResolution(float dpi)
	{
		float aspectRatio = (float)Screen.width / (float)Screen.height;
		// Solves for a width whose diagonal at the given dpi matches the physical diagonal.
		// Example: 1080×1920 at 400 dpi is about 5.51 inches; at 280 dpi this gives 756×1344, the
		// same as scaling by 280/400.
		float width = dpi * aspectRatio * PhysicalScreenSize / Mathf.Sqrt(aspectRatio * aspectRatio + 1f);
		float height = width / aspectRatio;

		Vector2 resolution = new Vector2(width, height);

		return resolution;
	}

	/// <summary>
	/// The inverse of DpiToResolution: diagonal pixels per inch of screen.
	/// </summary>
	public static float DpiFromResolution(Vector2 resolution, float screenSize)
	{
		return Mathf.Sqrt(resolution.x * resolution.x + resolution.y * resolution.y) / screenSize;
	}
}
