/*
 * Runs one play session between GameManager and the car. GameManager calls OnInitialise, then
 * ResetProgress for a new run, StartGame, and UpdateGame every frame while the game is started.
 * UpdateGame computes speed, moves the car and adds score while the speedometer reports speed past
 * its end spot. The car calls back ResetGame on a crash, UpdateSweetSpots after landing and
 * ResetAllPositions at a reset trigger, which shifts the car, camera, roads and backgrounds 5000
 * units left. Difficulty moves from the last tier toward tier 0.
 */
using NeonPlay;
using System.Collections;
using UnityEngine;

namespace Game
{
    public class GameController : ManagedBehaviour<GameManager>
    {
        /// <summary>
        /// Play starts at the last index; ModifySweetRange moves toward index 0, where it stays.
        /// </summary>
        [SerializeField] private DifficultyTiers[] difficultyTiers;
        private int currentDifficultyTier, currentDifficultyLives;

        [SerializeField] private GameObject FTUEPanelPrefab;
        public GameObject FTUEPanelToggleButton;
        private GameObject FTUEPanelGameobject;

        private bool playerIsDead;

        public Score scoreController;
        [SerializeField] private float scoreScaleFactor;
        public int scoreMultiplier = 1;
        [SerializeField] private int maxMultiplier;
        /// <summary>
        /// Accumulated as a float; ResetGame rounds it into GameManager.Score.
        /// </summary>
        [HideInInspector] public float totalScore;
        /// <summary>
        /// The first StartGame leaves the car where it is; later starts move it to its spawn.
        /// </summary>
        private bool firstTime = true;
        /// <summary>
        /// The first ResetProgress skips restarting the spawners.
        /// </summary>
        private bool firstReset = true;

        public Speedometer speedometer;
        [SerializeField] private Car car;
        public RoadSpawner roadSpawner; // (pooling)

        public BackgroundSpawner backgroundSpawner; //(pooling)
        [SerializeField] private CameraController camController;

        private float speed;
        [SerializeField] private float acceleration;
        [SerializeField] private int startSweetSpot, EndSweetSpot, startSuperSweetSpot, EndSuperSweetSpot;
        private int perfectSize, currentSweetSpot, currentSuperSweetSpot;

        [HideInInspector] public bool shownFTUE;
        [SerializeField] private GameObject UiFTUE;
        public UiFTUEController FTUEController;

        /// <summary>
        /// Distance of each world shift; lastReset limits shifts to one per 20 seconds.
        /// </summary>
        private float resetAmount = 5000;
        private float lastReset;

        private GameManager GameManager => Manager;

        public override void OnInitialise(GameManager ownerManager)
        {
            base.OnInitialise(ownerManager);

            // A zero scale hides the speedometer until StartGame.
            speedometer.gameObject.transform.localScale = Vector3.zero;

            FTUEPanelToggleButton.SetActive(false);
            currentDifficultyTier = difficultyTiers.Length - 1;

            // A saved FTUE key means the tutorial was seen: the normal road is built. Otherwise
            // the tutorial road and tutorial UI are created.
            if (PlayerPrefs.HasKey("FTUE"))
            {
                shownFTUE = true;
                roadSpawner.SetUp();
            }
            else
            {
                roadSpawner.SetUpFTUE();
                UiFTUE = Instantiate(UiFTUE);
                FTUEController = UiFTUE.GetComponent<UiFTUEController>();
            }
        }

        public void StartGame()
        {
            // Tutorial stage 0 plays only on the first start of a session in which the tutorial
            // has not been seen.
            if (!shownFTUE && FTUEController != null && firstTime)
            {
                FTUEController.stage0();
            }

            FTUEPanelToggleButton.SetActive(false);
            car.carExplode.DisableExplodeVFX();

            if (FTUEPanelGameobject != null)
            {
                Destroy(FTUEPanelGameobject);
            }

            speedometer.gameObject.transform.localScale = Vector3.one;
            playerIsDead = false;
            car.crashedOver = false;
            UpdateSweetSpots();

            // Continue or replay: back to the spawn, with the rotation cleared.
            if (!firstTime)
            {
                car.moveToSpawn();
                car.transform.rotation = Quaternion.Euler(0, 0, 0);
            }

            firstTime = false;
            scoreController.Toggle(true);
            // Puts the crash body back into kinematic mode under the car.
            car.carExplode.Reset();
        }

        public void ShowPanelFTUE(bool toggle)
        {
            // Opens the panel only when none exists. Any other call destroys an existing panel,
            // including toggle = true while one is open.
            if (toggle && FTUEPanelGameobject == null)
            {
                FTUEPanelGameobject = Instantiate(FTUEPanelPrefab);
                FTUEPanelGameobject.SetActive(true);
                FTUEPanelToggleButton.SetActive(false);
            }
            else if (FTUEPanelGameobject != null)
            {
                Destroy(FTUEPanelGameobject);
            }
        }

        private void Update()
        {
            // Runs every frame, whether or not the game has started.
            camController.UpdateCamera(car.transform.position.x, speed, car.inJump, car.crashedOver);
        }

        public void RigCarSpeed(float speed)
        {
            car.setSpeed(speed);
            // This local copy is what the camera reads.
            this.speed = speed;
        }

        public bool CarIsInJump()
        {
            return car.inJump;
        }

        public void ResetGame()
        {
            // Ending the run also ends the wait in ResetOutOfJump.
            playerIsDead = true;
            speedometer.gameObject.transform.localScale = Vector3.zero;
            scoreController.Toggle(false);
            GameManager.Score = Mathf.RoundToInt(totalScore);
            GameManager.StopGame();
            FTUEPanelToggleButton.SetActive(true);
        }

        public void UpdateGame()
        {
            // Order matters: speed first, then the dial, then movement and ground alignment.
            speed = car.CalculateSpeed(acceleration);
            speedometer.UpdateDial(speed);
            car.UpdateCarPosition();

            if (!car.inJump)
            {
                // -1 means speed has not passed the speedometer's end spot; no score is added
                // then.
                float speedSweetSpot = speedometer.SpeedIsGreaterThanEndSpot();

                if (speedSweetSpot != -1)
                {
                    // Score rate is speed squared times the factor and the multiplier. Example:
                    // speed 0.8, factor 10, multiplier 2 gives 0.64 * 10 * 2 = 12.8 per second.
                    totalScore += Time.deltaTime * speed * speed * scoreScaleFactor * scoreMultiplier;
                    scoreController.UpdateScore(totalScore, speedSweetSpot, speed);
                }
                else
                {
                    scoreController.UpdateScore(totalScore, 0, speed);
                }
            }
            else
            {
                scoreController.UpdateScore(totalScore, 0, speed);
            }
        }

        public void UpdateSweetSpots()
        {
            // Needs at least one active jump. Example: speedoTarget 0.6 on a 20-segment dial gives
            // segment 12.
            var perfectTarget = Mathf.RoundToInt(roadSpawner.activeJumps[0].speedoTarget * speedometer.segmentCount);
            speedometer.UpdateSweetSpots(perfectTarget, perfectSize, currentSweetSpot, currentSuperSweetSpot);
        }

        public void ModifySweetRange()
        {
            if (currentDifficultyTier == 0)
            {
                perfectSize = difficultyTiers[0].perfectSize;
                currentSweetSpot = difficultyTiers[0].sweetSpot;
                currentSuperSweetSpot = difficultyTiers[0].superSweetSpot;
            }
            else
            {
                // Each call counts one jump in the current tier; once the count reaches the tier's
                // jumpLives, play moves one tier down and the count restarts. Example: with
                // jumpLives 4, the fourth call moves the tier down.
                currentDifficultyLives++;

                if (currentDifficultyLives >= difficultyTiers[currentDifficultyTier].jumpLives)
                {
                    currentDifficultyLives = 0;
                    currentDifficultyTier--;
                }

                perfectSize = difficultyTiers[currentDifficultyTier].perfectSize;
                currentSweetSpot = difficultyTiers[currentDifficultyTier].sweetSpot;
                currentSuperSweetSpot = difficultyTiers[currentDifficultyTier].superSweetSpot;
            }
        }

        public void ModifyMultiplier(bool increase)
        {
            if (increase)
            {
                scoreMultiplier++;
                scoreController.AnimateMultiplier(true);
            }
            else if (scoreMultiplier > 1)
            {
                // Lowering stops at 1, which shows no trail.
                scoreMultiplier--;
                scoreController.AnimateMultiplier(false);
            }

            // The cap is applied either way, then the display and the trail follow the multiplier.
            if (scoreMultiplier > maxMultiplier)
            {
                scoreMultiplier = maxMultiplier;
            }

            scoreController.UpdateMultiplier(scoreMultiplier);
            car.SetTrail(scoreMultiplier);
        }

        public void ResetProgress()
        {
            if (firstReset)
            {
                firstReset = false;
            }
            else
            {
                roadSpawner.Restart();
                backgroundSpawner.Restart();
            }

            scoreMultiplier = 1;
            totalScore = 0;
            scoreController.UpdateScore(totalScore, 0, speed);
            scoreController.UpdateMultiplier(scoreMultiplier);
            car.SetTrail(1);
            car.ResetSpawnPosition();

            currentDifficultyTier = difficultyTiers.Length - 1;
            currentDifficultyLives = 0;

            // Zone sizes start from the start fields, not the tier values, until ModifySweetRange
            // first runs.
            perfectSize = difficultyTiers[difficultyTiers.Length - 1].perfectSize;
            currentSweetSpot = startSweetSpot;
            currentSuperSweetSpot = startSuperSweetSpot;
        }

        public void ResetAllPositions()
        {
            StartCoroutine(ResetOutOfJump());
        }

        IEnumerator ResetOutOfJump()
        {
            // Shifting during a jump would move the model away from the end point that
            // UpdateCarJump holds in world coordinates. So the shift waits until the car lands or
            // the run ends.
            if (car.inJump)
            {
                while (car.inJump && !playerIsDead)
                {
                    yield return null;
                }
            }

            // A second reset trigger met right after a shift does not shift again within 20
            // seconds.
            if (Time.time > lastReset + 20)
            {
                car.carExplode.inExplosion = false;
                yield return new WaitForEndOfFrame();
                car.gameObject.SetActive(false);
                // The car, camera, road children and background children all move by the same
                // amount, so their positions relative to one another stay the same.
                car.transform.position -= Vector3.right * resetAmount;
                Camera.main.transform.position -= Vector3.right * resetAmount;

                for (int i = 0; i < roadSpawner.transform.childCount; i++)
                {
                    roadSpawner.transform.GetChild(i).position -= Vector3.right * resetAmount;
                }

                roadSpawner.ResetFTUERoad();

                for (int i = 0; i < backgroundSpawner.transform.childCount; i++)
                {
                    backgroundSpawner.transform.GetChild(i).position -= Vector3.right * resetAmount;
                }

                backgroundSpawner.backGroundPositionCount -= 5;
                // Clears the trail so the shift leaves no streak across the moved distance.
                if (scoreMultiplier > 0)
                {
                    car.ClearTrail();
                }

                car.carExplode.DisableExplodeVFX();
                car.gameObject.SetActive(true);

                lastReset = Time.time;
            }

            yield return null;
        }
    }
}
