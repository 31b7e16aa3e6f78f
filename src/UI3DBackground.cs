/*
 * Holds a shared menu background whose container can be shown or hidden, raising a UnityEvent on
 * each change, and whose camera Animator is steered to a location through an integer parameter.
 * The last location set is kept so GetCurrentLocation can return it.
 */
using UnityEngine;
using UnityEngine.Events;

public class UI3DBackground : MonoBehaviour
{
    public static UI3DBackground Instance;

    public Camera Camera3D {
        get {
            return camera3D;
        }
        private set {
            camera3D = value;
        }
    }

    [Header("Disable Menu On Awake?")]
    [SerializeField]
    private bool disableOnAwake;

    [Header("Camera")]
    [SerializeField]
    private Camera camera3D;

    [Header("Camera Anim")]
    [SerializeField]
    private Animator cameraAnimator;

    [Header("Menu Container")]
    [SerializeField]
    private GameObject backgroundContainer;

    [Header("Unity Events")]
    [SerializeField]
    private UnityEvent onBGEnabled;

    [SerializeField]
    private UnityEvent onBGDisabled;

    private int location;

    public UIBackgroundIDs GetCurrentLocation()
    {
        return (UIBackgroundIDs) location;
    }

    #region Main Methods

    private void Awake ()
    {
        // Only the first instance to wake becomes Instance, and later ones leave it unchanged.
        if(Instance == null)
            Instance = this;

        if(disableOnAwake)
            ToggleVisibility(false);
    }

    public void SetLocation (UIBackgroundIDs _id)
    {
        location = (int) _id;

        cameraAnimator.SetInteger("Location", location);
    }

    public void ToggleVisibility (bool _enabled)
    {
        // With no container assigned, nothing changes and neither event fires.
        if(backgroundContainer == null)
            return;

        backgroundContainer.SetActive(_enabled);

        if(_enabled)
            onBGEnabled.Invoke();
        else
            onBGDisabled.Invoke();
    }

    #endregion
}
