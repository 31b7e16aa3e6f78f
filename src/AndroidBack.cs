using UnityEngine;
using UnityEngine.UI;

public class AndroidBack : MonoBehaviour
{
    private Button myButton;

    public static int ActiveBackButtons = 0;

    private static bool called = false;

    void OnEnable()
    {
        ActiveBackButtons++;
    }

    void OnDisable()
    {
        ActiveBackButtons--;
    }

    void Start()
    {
        myButton = GetComponent<Button>();
    }

    // Update is called once per frame
    void Update()
    {
        // One Back press presses one back button, even when several screens have one.
        if (Input.GetKeyDown(KeyCode.Escape) && myButton != null && !called)
        {
            called = true;
            myButton.onClick.Invoke();
        }
    }

    void LateUpdate()
    {
        called = false;
    }
}
