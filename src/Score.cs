/*
 * Displays the running score and multiplier. The score's colour and height scale with a speed
 * fraction, and a zero speed switches to the bad colour and turns sparks off.
 */
using UnityEngine;

public class Score : MonoBehaviour
{
    [SerializeField] private UnityEngine.UI.Text totalScore, currentScore;
    [SerializeField] private Color badColour, startColour, endColour;
    [SerializeField] private float startSize, endSize;
    [SerializeField] private GameObject scoreSparks;
    [SerializeField] private Animator scoreAnimator;
    [SerializeField] private UnityEngine.Animation multiplierAnimation;

    public void UpdateMultiplier(int multiplier)
    {
        currentScore.text = "@" + multiplier;
    }

    public void AnimateMultiplier(bool up)
    {
        if (up)
            multiplierAnimation.Play("ui_animation_multiplier_up");
        else
            multiplierAnimation.Play("ui_animation_multiplier_down");
    }

    public void UpdateScore(float totalScore, float speed, float trueSpeed)
    {
        this.totalScore.text = Mathf.RoundToInt(totalScore).ToString();
        // Zero speed resets the score to its base height. Otherwise Color.Lerp and Mathf.Lerp
        // clamp speed to 0..1, so 0.5 sits halfway between the two colours and sizes. trueSpeed
        // goes only to the animator.
        if (speed == 0) {
            this.totalScore.color = badColour;
            this.totalScore.rectTransform.sizeDelta = new Vector2(this.totalScore.rectTransform.sizeDelta.x, startSize);
            scoreSparks.SetActive(false);
        }        
        else {
            this.totalScore.color = Color.Lerp(startColour, endColour, speed);
            this.totalScore.rectTransform.sizeDelta = new Vector2(this.totalScore.rectTransform.sizeDelta.x, Mathf.Lerp(startSize, endSize, speed));
            scoreSparks.SetActive(true);

            scoreAnimator.SetFloat("SpeedoPosition", trueSpeed);
        }
    }

    public void Toggle(bool toggle)
    {
        totalScore.gameObject.SetActive(toggle);
        currentScore.gameObject.SetActive(toggle);
    }
}
