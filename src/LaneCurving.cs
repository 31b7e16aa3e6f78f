/*
 * Bends the track by sampling an animation curve over a looping time value and passing the result
 * to the curved-world controller. The value is also exposed statically as currentCurve.
 */
using UnityEngine;
using VacuumShaders.CurvedWorld;

public class LaneCurving : MonoBehaviour
{
    [SerializeField]
    private float timeMultiplier = 0.1f;

    [SerializeField]
    private AnimationCurve laneCurve;
    [SerializeField]
    private float multiplier;

    public float currentTime;
    private CurvedWorld_Controller cwc;

    public static float currentCurve;

    private void Awake()
    {
        cwc = GetComponent<CurvedWorld_Controller>();
        cwc.enabled = true;

        // A random start means each run begins at a different point on the curve.
        currentTime = Random.Range(0.0f, 10.0f);
    }

    private void Update()
    {
        if(GameManager.IsCurrentGameState(GameState.InGame))
        {
            // Time advances with player speed. The wrap subtracts 15 rather than resetting, so any
            // overshoot is kept.
            currentTime += Player.Instance.GetSpeed() * Time.deltaTime * timeMultiplier;

            if(currentTime > 15)
            {
                currentTime -= 15.0f;
            }

            currentCurve = laneCurve.Evaluate(currentTime) * multiplier;
            cwc._V_CW_Bend_Y = laneCurve.Evaluate(currentTime) * multiplier;
        }
    }
}
