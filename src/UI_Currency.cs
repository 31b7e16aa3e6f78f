/*
 * Shows the player's coin total, formatted by GameManager, whenever the object is enabled, and
 * offers a "Pop" trigger that does nothing without an animator.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Currency : MonoBehaviour
{
    [Header("Text Hookup")]
    [SerializeField] private Text coinsText;
    [Header("Text Animator")]
    [SerializeField] private Animator animator;

    private void OnEnable()
    {
        SetCoinText(GameManager.Instance.GetCurrencyForUI(CurrencyManager.CurrentCoins));
    }

    public void PopText()
    {
        if (!animator)
        {
            return;
        }
        animator.SetTrigger("Pop");
    }

    public void SetCoinText(string _text)
    {
        coinsText.text = _text;
    }

}
