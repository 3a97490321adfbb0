/*
 * Shows a randomly picked praise line for a graded jump. Perfect jumps also show the bonus score,
 * good jumps show the line alone, and every other grade leaves both labels hidden.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    public class JumpTextFeedback : MonoBehaviour
    {

        [SerializeField] private Text feedbackText;
        [SerializeField] private Text feedbackScore;

        [SerializeField] private string[] underTexts;
        [SerializeField] private string[] overTexts;
        [SerializeField] private string[] okTexts;
        [SerializeField] private string[] goodTexts;
        [SerializeField] private string[] perfectTexts;

        public void ShowTextFeedback(JumpSuccess jumpsuccess, int bonusScore)
        {
            // Both labels are hidden first so that a grade with no feedback clears whatever the
            // previous jump showed. The text arrays must be non-empty, because Random.Range(0, 0)
            // returns 0 and indexing an empty array throws.
            feedbackText.gameObject.SetActive(false);
            feedbackScore.gameObject.SetActive(false);
            if (jumpsuccess == JumpSuccess.perfect) {
                feedbackText.text = perfectTexts[Random.Range(0, perfectTexts.Length)];

                feedbackScore.text = "+" + bonusScore;
                feedbackScore.gameObject.SetActive(true);
                feedbackText.gameObject.SetActive(true);
            } else if (jumpsuccess == JumpSuccess.good) {
                feedbackText.text = goodTexts[Random.Range(0, goodTexts.Length)];
                feedbackText.gameObject.SetActive(true);
            }
        }
    }
}
