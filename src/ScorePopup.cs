/*
 * Drives one pooled floating score label on the HUD. Callers place it by screen position, fill in
 * its text and colour, trigger its animations, and then hand it back to a HUD pool. The flag set
 * by SetCritical decides two things: whether the SetText overloads may change the label, and which
 * pool the popup returns to.
 */
using UnityEngine;
using UnityEngine.UI;
public class ScorePopup : MonoBehaviour
{
    [Header("Rect Transform")]
    [SerializeField] private RectTransform rect;
    [Header("Text")]
    [SerializeField] private Text scoreText;
    [Header("Animator")]
    [SerializeField] private Animator animator;
    [SerializeField] private bool startWithRandomRotation;

    private bool isCritical = false;

    public void SetCritical(bool _isCritical)
    {
        isCritical = _isCritical;
    }

    public void SetPosition(Vector2 _position)
    {
        // Dividing by the screen constants turns the position into a 0 to 1 anchor fraction. For
        // example, if SCREEN_WIDTH were 1080, x = 540 would become 0.5, the horizontal middle.
        _position.x /= GameManager.SCREEN_WIDTH;
        _position.y /= GameManager.SCREEN_HEIGHT;
        
        rect.anchorMin = _position;
        rect.anchorMax = _position;

        if (startWithRandomRotation)
        {
            SetRandomRotation();
        }
    }

    private void SetRandomRotation()
    {
        Vector3 rot = rect.localRotation.eulerAngles;
        // The int overload of Random.Range excludes its maximum, so the tilt is a whole number of
        // degrees from -8 to 7.
        rot.z = UnityEngine.Random.Range(-8, 8);
        rect.localRotation = Quaternion.Euler(rot);
    }

    private void SetRandomScale()
    {
        float scale = UnityEngine.Random.Range(0.65f, 1.35f);
        rect.localScale *= scale;
    }

    public void SetText(int _score, Color _colour)
    {
        // While isCritical is set, every SetText overload ignores the call, but SetColour still
        // applies.
        if (isCritical) return;
        scoreText.text = _score.ToString();
        scoreText.color = _colour;
    }

    public void SetText(string _score)
    {
        if (isCritical) return;
        scoreText.text = _score.ToString();
    }


    public void SetText(int _score)
    {
        if (isCritical) return;
        scoreText.text = _score.ToString();
    }

    public void SetText(string _text, Color _colour)
    {
        if (isCritical) return;
        scoreText.text = _text;
        scoreText.color = _colour;
    }

    public void SetColour(Color _colour)
    {
        scoreText.color = _colour;
    }

    public void SetAnimationTrigger(string _trigger)
    {
        // If the serialized reference is empty, the Animator is fetched from the same GameObject.
        if(animator == null)
        {
            animator = GetComponent<Animator>();
        }
        animator.SetTrigger(_trigger);
    }

    public void PlayAnimation(string _anim)
    {
        if (animator == null)
        {
            animator = GetComponent<Animator>();
        }
        animator.Play(_anim, 0, 0f);
    }

    public void RecycleScorePopup()
    {
        // Scale and colour go back to defaults so the pooled object starts clean for its next use.
        rect.localScale = Vector3.one;
        scoreText.color = Color.white;
        // Critical and normal popups return to separate HUD pools, chosen by the flag as it stands
        // now.
        if (isCritical)
        {
            UIManager.UI_HUD.RecycleCriticalPopup(gameObject);
        }
        else
        {
            UIManager.UI_HUD.RecycleScorePopup(gameObject);
        }
    }

    public void RecycleTicker()
    {
        UIManager.UI_HUD.RecycleTickerPopup(gameObject);
    }

}
