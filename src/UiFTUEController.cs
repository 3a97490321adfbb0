/*
 * Tutorial state machine. The stage field is advanced by the stageN methods, often after Invoke
 * delays, and Update polls input or dial state for the current stage. The RanOnce flags stop held
 * input from scheduling a step twice. The tutorial ends by saving FTUE as Completed in
 * PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;
using NeonPlay;

public class UiFTUEController : MonoBehaviour, IDebugLogType
{
    int stage;
    private Game.GameController gameController;

    [SerializeField] private Text FTUEText;
    [SerializeField] private Animation textAnimation;

    [SerializeField] private GameObject leftBracket, rightBracket;
    [SerializeField] private Animation bracketsAnimation;
    [SerializeField] private RectTransform middleBracket;

    void Awake()
    {
        // Stage 0 is idle until stage0 is called from elsewhere.
        stage = 0;
        gameController = FindObjectOfType<Game.GameController>();
        ToggleBrackets(false);
    }

    // Update is called once per frame
    void Update()
    {
        if (stage == 1) {
            // The first press restores time and, after 0.75 s of scaled time, runs stage2.
            if (Input.GetMouseButton(0) || Input.touchCount > 0) {
                if (!stage1RanOnce) {
                    Time.timeScale = 1;
                    stage1RanOnce = true;
                    Invoke("stage2", .75f);
                }
            }
        } else if (stage == 2) {
            if (Input.GetMouseButton(0) || Input.touchCount > 0) {
                if (!stage2RanOnce) {
                    stage2RanOnce = true;
                    Invoke("stage3", 5f);
                }
            }
        } else if (stage == 3) {
            // The tutorial waits until the dial reaches one of the top two segments.
            if (gameController.speedometer.SpeedIsMax() && !stage3RanOnce) {
                stage3RanOnce = true;
                Invoke("stage4", .25f);
            }
        } else if (stage == 4) {
            // Time is restored every frame and frozen again only while the player holds past the
            // jump zone. Releasing inside or below the zone advances to stage 5.
            Time.timeScale = 1;

            if (Input.GetMouseButton(0) || Input.touchCount > 0) {
                if (gameController.speedometer.SpeedIsGreaterThanEndSpot() != -1){
                    Time.timeScale = 0;
                }
            } else if (gameController.speedometer.SpeedIsGreaterThanEndSpot() == -1) {
                stage5();
            }
        } else if (stage == 5) {
            // Rigging keeps the dial inside the jump zone, the rigged jump spawns once, tutorial
            // road building stops, and reaching the jump ends the tutorial.
            gameController.speedometer.RigSpeedFTUE(true);
            if (!stage5RanOnce) {
                gameController.roadSpawner.SpawnRiggedJump();
                stage5RanOnce = true;
            }
            gameController.roadSpawner.inFTUE = false;

            if (gameController.CarIsInJump()) {
                stage6();
            }
        }
    }

    /// <summary>
    /// These flags keep held input or repeated frames from stacking Invoke calls or spawning the
    /// jump twice.
    /// </summary>
    bool stage1RanOnce, stage2RanOnce, stage3RanOnce, stage5RanOnce;

    public void stage0()
    {        
        SetFTUEText("Tap and hold to speed up!");
        // Invoke finds the method by name string, so renaming a stage method silently breaks the
        // chain.
        Invoke("stage1", 1f);
    }

    public void stage1()
    {
        stage = 1;
    }

    public void stage2()
    {
        SetFTUEText("Go fast to score points!");
        gameController.backgroundSpawner.ForceNewRegion();
        textAnimation.Play();
        PlaceBrackets(false);

        stage = 2;
    }

    public void stage3()
    {
        stage = 3;
    }

    public void stage4()
    {
        stage = 4;
        SetFTUEText("Take off in the jump zone to jump!");
        PlaceBrackets(true);
    }

    public void stage5()
    {
        stage = 5;
    }

    public void stage6()
    {
        stage = 6;
        FTUEText.gameObject.SetActive(false);
        ToggleBrackets(false);
        gameController.speedometer.RigSpeedFTUE(false);
        PlayerPrefs.SetString("FTUE", "Completed");
        PlayerPrefs.Save();
    }

    void SetFTUEText(string text)
    {
        FTUEText.text = text;
    }

    void ToggleBrackets(bool toggle)
    {
        leftBracket.SetActive(toggle);
        rightBracket.SetActive(toggle);
        middleBracket.gameObject.SetActive(toggle);
    }

    void PlaceBrackets(bool atJumpZone)
    {
        ToggleBrackets(true);
        if (atJumpZone) {
            leftBracket.transform.position = gameController.speedometer.GetBracketPosition(true, false);
            rightBracket.transform.position = gameController.speedometer.GetBracketPosition(true, true);
        } else {
            leftBracket.transform.position = gameController.speedometer.GetBracketPosition(false, false);
            rightBracket.transform.position = gameController.speedometer.GetBracketPosition(false, true);
        }

        // The middle bracket is centred between the two brackets and stretched to span them.
        middleBracket.anchoredPosition = new Vector2((leftBracket.GetComponent<RectTransform>().anchoredPosition.x + rightBracket.GetComponent<RectTransform>().anchoredPosition.x) * .5f, leftBracket.GetComponent<RectTransform>().anchoredPosition.y);
        var width = Mathf.Abs(leftBracket.GetComponent<RectTransform>().anchoredPosition.x - rightBracket.GetComponent<RectTransform>().anchoredPosition.x);

        // When the right bracket's world x is negative, the width uses the absolute sum of the
        // anchored x values instead of their difference.
        if (rightBracket.transform.position.x < 0) {
            width = Mathf.Abs(leftBracket.GetComponent<RectTransform>().anchoredPosition.x + rightBracket.GetComponent<RectTransform>().anchoredPosition.x);
        }

        middleBracket.sizeDelta = new Vector2(width, middleBracket.sizeDelta.y);
    }
}
