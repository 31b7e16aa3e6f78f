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
        if (Input.GetKeyDown(KeyCode.Escape) && myButton != null)
        {
            myButton.onClick.Invoke();
        }
    }
}
