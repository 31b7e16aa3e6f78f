/*
 * Keeps an on-screen indicator over an enemy and sizes it by distance. Each frame it projects the
 * enemy into screen space, turns that into anchor fractions clamped to 0.08–0.92 so the indicator
 * stays inside the edges, and scales it from 1.15 when near down to 0.25 when far.
 */
using UnityEngine;

public class EnemyIndicator : MonoBehaviour {
	

	[HideInInspector]
	public Enemy currentEnemy;
	private float minScale = 0.25f;
	private float maxScale = 1.15f;
	private float minDistance = 6f;

	private float distanceRangeMax = 5f;

	void Start () {
		
	}
	
	void Update () {
		SetPosition();
	}

	public void SetPosition()
	{
		Vector2 screenPos = CameraRig.Instance.followCam.WorldToScreenPoint(currentEnemy.transform.position);
		RectTransform rt = GetComponent<RectTransform> ();

		
		Vector2 enemyAnchorPos = screenPos;

		// Dividing by the screen size gives fractions from 0 to 1, which is the form anchors use.
		enemyAnchorPos.x /= GameManager.SCREEN_WIDTH;
		enemyAnchorPos.y /= GameManager.SCREEN_HEIGHT;

		enemyAnchorPos.x = Mathf.Clamp(enemyAnchorPos.x, 0.08f, 0.92f);
		enemyAnchorPos.y = Mathf.Clamp(enemyAnchorPos.y, 0.08f, 0.92f);

		
		// Setting both anchors to the same point places the indicator at that screen fraction.
		rt.anchorMin = enemyAnchorPos;
		rt.anchorMax = enemyAnchorPos;

		
		float distance = Vector3.Distance(currentEnemy.transform.position, Player.Instance.GetNodePositon ());
		// The distance is measured from 6 units out and capped at 5 units. At 6 units or less the
		// scale is 1.15, at 11 or more it is 0.25, and at 8.5 the factor is 0.5, giving 0.7.
		distance -= minDistance;
		
		distance = Mathf.Clamp (distance, 0f, distanceRangeMax);

		float scale = Mathf.Lerp(minScale, maxScale, 1f-(distance/distanceRangeMax));

		scale = Mathf.Clamp(scale, minScale, maxScale);

		Vector3 newScale = rt.localScale;

		newScale.x = scale;
		newScale.y = scale;

		rt.localScale = newScale;
	
	}
}
