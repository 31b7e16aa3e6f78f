/*
 * Moves a camera rig in two layers. The parent follows the player's node position every frame,
 * while coroutines blend the child camera's local position and rotation between the standard, boss
 * and death poses. Update copies the player position into targetPos, and LateUpdate damps the
 * parent toward it. GoToBossPos and GoToNormalPos each start one position blend and one rotation
 * blend and record the destination pose, and GoToDeathPos starts from that recorded pose.
 * ResetCamera stops all running blends and snaps everything back to the standard pose.
 */
using System.Collections;
using UnityEngine;

public class CameraRig : MonoBehaviour
{
    /// <summary>
    /// Only the first instance to wake is stored here; any later one stays alive but cannot be
    /// reached through this field.
    /// </summary>
    public static CameraRig Instance = null;

    [Header("Camera")]
    [SerializeField] public Camera followCam;
    [SerializeField] Transform cameraParent;

    [Header("Camera Offset")]
    [SerializeField] Vector3 standardCameraPos;
    [SerializeField] Vector3 standardCameraRotation;
    [SerializeField] Vector3 bossCameraPos;
    [SerializeField] Vector3 bossCameraRotation;
    [SerializeField] Vector3 deathCameraPos;
    [SerializeField] Vector3 deathCameraRotation;
    Vector3 targetPos;

    [Header("Camera Timings")]
    [SerializeField] float timeToReturnToNormal = 2;
    [SerializeField] float timeToBossPos = 2;
    [SerializeField] float timeToDeathPos = 0.75f;

    /// <summary>
    /// Holds the last pose a normal or boss blend was aimed at, so GoToDeathPos can start from it;
    /// ResetCamera puts these back to the standard values.
    /// </summary>
    Vector3 currentCameraPos = Vector3.zero;
    Vector3 currentCameraRot = Vector3.zero;

    Vector3 velocity = Vector3.zero;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    private void Start()
    {
        // Replaces the serialized standard pose with whatever the camera holds at startup, so
        // inspector values for these two fields are overwritten.
        standardCameraPos = followCam.transform.localPosition;
        standardCameraRotation = followCam.transform.localRotation.eulerAngles;
    }

    void Update()
    {
        SetTargetPosition(Player.Instance.GetNodePositon());
    }

    private void LateUpdate()
    {
        Vector3 pos = cameraParent.transform.position;

        // The smoothing time is 0.05 seconds, so the parent follows closely but not instantly;
        // velocity must persist between frames for the damping to stay continuous.
        pos = Vector3.SmoothDamp(pos, targetPos, ref velocity, 0.05f);

        cameraParent.transform.position = pos;
    }

    public void ResetCameraOffset()
    {
        followCam.transform.localPosition = standardCameraPos;
    }

    public void GoToNormalPos()
    {
        StartCoroutine(MoveCameraToPosition(bossCameraPos, standardCameraPos, timeToReturnToNormal));
        StartCoroutine(MoveCameraToRotation(Quaternion.Euler(bossCameraRotation), Quaternion.Euler(standardCameraRotation), timeToReturnToNormal));
        currentCameraPos = standardCameraPos;
        currentCameraRot = standardCameraRotation;
    }

    public void GoToBossPos()
    {
        StartCoroutine(MoveCameraToPosition(standardCameraPos, bossCameraPos, timeToBossPos));
        StartCoroutine(MoveCameraToRotation(Quaternion.Euler(standardCameraRotation), Quaternion.Euler(bossCameraRotation), timeToBossPos));
        currentCameraPos = bossCameraPos;
        currentCameraRot = bossCameraRotation;
    }

    public void GoToDeathPos()
    {
        StartCoroutine(MoveCameraToPosition(currentCameraPos, deathCameraPos, timeToDeathPos));
        StartCoroutine(MoveCameraToRotation(Quaternion.Euler(currentCameraRot), Quaternion.Euler(deathCameraRotation), timeToDeathPos));
    }

    IEnumerator MoveCameraToPosition(Vector3 _from, Vector3 _to, float _time)
    {
        float time = _time;

        float timer = time;

        // The loop runs once more after timer drops below zero, so the last fraction is above 1,
        // and Vector3.Lerp clamps it so the camera lands exactly on _to. Example: _time 2 with 0.5
        // s frames gives fractions 0.25, 0.5, 0.75, 1, then 1.25, which is clamped to 1.
        while (timer >= 0)
        {
            timer -= Time.deltaTime;

            followCam.transform.localPosition = Vector3.Lerp(_from, _to, ((time - timer) / time));
            yield return null;
        }
    }

    IEnumerator MoveCameraToPosition_Elastic(Vector3 _from, Vector3 _to, float _time)
    {
        float time = _time;

        float timer = time;

        while (timer >= 0)
        {
            timer -= Time.deltaTime;

            // Uses the same timing as MoveCameraToPosition, but the fraction passes through
            // EaseOutBack before the blend.
            float easedTime = EasingFunction.EaseOutBack(0, 1, (time - timer) / time);

            followCam.transform.localPosition = Vector3.Lerp(_from, _to, easedTime);
            yield return null;
        }
    }
    IEnumerator MoveCameraToRotation(Quaternion _from, Quaternion _to, float _time)
    {
        float time = _time;

        float timer = time;

        while (timer >= 0)
        {
            timer -= Time.deltaTime;

            // Quaternion.Lerp clamps the fraction the same way, so the rotation ends exactly on
            // _to.
            followCam.transform.localRotation = Quaternion.Lerp(_from, _to, ((time - timer) / time));
            yield return null;
        }
    }

    public void ResetCamera()
    {
        // Stopping the blends first keeps a running coroutine from overwriting the snapped pose on
        // its next frame.
        StopAllCoroutines();
        cameraParent.localPosition = Vector3.zero;
        followCam.transform.localPosition = standardCameraPos;
        followCam.transform.localRotation = Quaternion.Euler(standardCameraRotation);
        currentCameraPos = standardCameraPos;
        currentCameraRot = standardCameraRotation;
    }

    public void SetTargetPosition(Vector3 _targetPos)
    {
        // Update writes the player's node position here every frame, so any other value set here
        // only lasts until the next Update.
        targetPos = _targetPos;
    }
}
