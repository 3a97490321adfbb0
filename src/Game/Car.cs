/*
 * Moves a car to the right along x and follows the ground, then on entering a jump it plays a
 * scripted arc in the air and reports how the jump went. Each frame GameController calls
 * CalculateSpeed, which turns mouse or touch input into a speed from 0 to 1, and then
 * UpdateCarPosition, which moves the car and tilts its model to match two ground anchors. Entering
 * a Jump trigger asks the speedometer how good the jump was and starts UpdateCarJump. FinishJump
 * then either crashes the car and ends the run, or lands it and refreshes the speedometer zones.
 * GameController and the camera both read inJump and crashedOver.
 */
using NeonPlay;
using NeonPlay.AudioManagement;
using System.Collections;
using UnityEngine;

namespace Game
{
    public class Car : MonoBehaviour, IDebugLogType
    {
        /// <summary>
        /// Set when UpdateCarJump starts and cleared in FinishJump; while it is set, input no
        /// longer changes speed and the model is not aligned to the ground.
        /// </summary>
        public bool inJump;
        /// <summary>
        /// Both factors scale the speed-dependent part of the rate in CalculateSpeed.
        /// </summary>
        [SerializeField] private float accelerationScaleFactor, deaccelerationScaleFactor;
        [SerializeField] private JumpTextFeedback jumpTextFeedback;
        /// <summary>
        /// These points are raycast down to the road; the model's tilt and height come from where
        /// they land.
        /// </summary>
        [SerializeField] private GameObject carAnchorFront, carAnchorBack;
        public CarExplode carExplode;
        /// <summary>
        /// anchorRange is the length of the downward ray cast from y = 5; targetAnchorDistance is
        /// the height each anchor keeps above the point the ray hits.
        /// </summary>
        [SerializeField] private float anchorRange, targetAnchorDistance;
        public GameObject carModel;
        /// <summary>
        /// Normalised speed, kept between 0 and 1 by CalculateSpeed.
        /// </summary>
        private float speed;
        [SerializeField] private float carSpeedScaleFactor;
        private float targetAngle;
        private GameController gameController;
        /// <summary>
        /// Holds prefabs in the inspector; Awake swaps each entry for an inactive instance.
        /// SetTrail uses multiplier - 2 as the index.
        /// </summary>
        [SerializeField] private GameObject[] trail;
        /// <summary>
        /// Renderers of the trail chosen last, so ClearTrail can wipe their history.
        /// </summary>
        [SerializeField] private TrailRenderer[] currentTrails;
        /// <summary>
        /// Where moveToSpawn puts the car. ResetSpawnPosition sets it to the GameController's
        /// transform, and every jump entered moves it to that jump's landing model.
        /// </summary>
        private Transform spawn;

        /// <summary>
        /// Set after an overshoot crash and cleared by GameController.StartGame; the camera reads
        /// it.
        /// </summary>
        public bool crashedOver;
        [SerializeField] private string[] explodeSFX;
        [SerializeField] private string[] crashSFX;

        [SerializeField] private Animation WarningUI;

        /// <summary>
        /// The jump entered last; moveToSpawn hides it when continuing from that jump.
        /// </summary>
        private Jump lastJumpEntered;
        /// <summary>
        /// Stays false until a trail has been shown, so ClearTrail does nothing before then.
        /// </summary>
        private bool trailsSet;

        private void Awake()
        {
            gameController = FindObjectOfType<GameController>();
             
            // Later SetActive calls act on these instances under carModel, not on the prefab
            // assets.
            for (int i = 0; i < trail.Length; i++)
            {
                trail[i] = Instantiate(trail[i], carModel.transform);
                trail[i].SetActive(false);
            }
        }

        public void UpdateCarPosition()
        {
            // Eases the 0..1 speed with speed*(2-speed), so it rises fast early and flattens near 1;
            // the +0.5 keeps the car moving at zero speed. Example: speed 0.5 gives 0.75, plus 0.5
            // is 1.25 times carSpeedScaleFactor per second.
            float speedFactor = speed * (2 - speed);
            transform.position += Vector3.right * Time.deltaTime * (speedFactor + 0.5f) * carSpeedScaleFactor;

            // While the car is airborne, UpdateCarJump controls the model's rotation and height.
            if (!inJump)
            {
                AdjustCarRotation();
            }
        }

        public float CalculateSpeed(float acceleration)
        {
            if (!inJump)
            {
                if (Input.GetMouseButton(0) || Input.touchCount > 0)
                {
                    // Step = acceleration * deltaTime * (clamp(speed, 0.25, 1) * factor + 0.2), so
                    // speed changes faster as it grows, with a floor at low speed. Example: speed
                    // 0.1, factor 2 gives 0.25 * 2 + 0.2 = 0.7 times acceleration per second.
                    speed += acceleration * Time.deltaTime * ((Mathf.Clamp(speed, 0.25f, 1) * accelerationScaleFactor) + 0.2f);
                }
                else
                {
                    speed -= acceleration * Time.deltaTime * ((Mathf.Clamp(speed, 0.25f, 1) * deaccelerationScaleFactor) + 0.2f);
                }
            }

            // The clamp also applies during a jump, which catches values set through setSpeed.
            speed = Mathf.Clamp01(speed);

            return speed;
        }

        /// <summary>
        /// No clamp here; the next CalculateSpeed call brings the value back to 0..1.
        /// </summary>
        public void setSpeed(float speed)
        {
            this.speed = speed;
        }

        private void AdjustCarRotation()
        {
            // Casts a ray from y = 5 straight down at the anchor's x. On a hit the anchor snaps to
            // that height plus targetAnchorDistance; on a miss it keeps its old height.
            if (Physics.Raycast(new Vector3(carAnchorFront.transform.position.x, 5, 0), Vector3.down, out RaycastHit raycastHitFront, anchorRange))
            {
                carAnchorFront.transform.position = new Vector3(carAnchorFront.transform.position.x, raycastHitFront.point.y + targetAnchorDistance, carAnchorFront.transform.position.z);
            }

            if (Physics.Raycast(new Vector3(carAnchorBack.transform.position.x, 5, 0), Vector3.down, out RaycastHit raycastHitBack, anchorRange))
            {
                carAnchorBack.transform.position = new Vector3(carAnchorBack.transform.position.x, raycastHitBack.point.y + targetAnchorDistance, carAnchorBack.transform.position.z);
            }

            // Acos only gives 0 to 180 degrees, so which anchor sits higher decides the sign of
            // the tilt below.
            float hypotenuse = Vector3.Distance(carAnchorFront.transform.position, carAnchorBack.transform.position);
            float adjacent = carAnchorFront.transform.position.x - carAnchorBack.transform.position.x;

            // Example: front at (2, 0) and back at (0, 1) give hypotenuse 2.236 and adjacent -2;
            // acos(-0.894) is 153.4 degrees, and 153.4 - 180 = -26.6 degrees, nose down.
            if (carAnchorFront.transform.position.y < carAnchorBack.transform.position.y) // reflected below
            {
                adjacent = -adjacent;
                targetAngle = Mathf.Acos(adjacent / hypotenuse) * Mathf.Rad2Deg;
                carModel.transform.rotation = Quaternion.Euler(0, 0, targetAngle - 180);
            }
            else
            {
                // Front higher: with the same spacing, acos(2 / 2.236) = 26.6 degrees, nose up.
                targetAngle = Mathf.Acos(adjacent / hypotenuse) * Mathf.Rad2Deg;
                carModel.transform.rotation = Quaternion.Euler(0, 0, targetAngle);
            }

            // A step of 10000 * deltaTime makes this a snap to the midpoint height of the two
            // anchors in practice.
            float carModelYPosition = Mathf.MoveTowards(carModel.transform.position.y, (carAnchorBack.transform.position.y + carAnchorFront.transform.position.y) / 2, 10000 * Time.deltaTime);
            carModel.transform.position = new Vector3(carModel.transform.position.x, carModelYPosition, 0);

            // Clearing local x keeps the model centred on the car's root while its height changes.
            carModel.transform.localPosition = new Vector3(0, carModel.transform.localPosition.y, carModel.transform.localPosition.z);
        }

        public void moveToSpawn()
        {
            transform.position = spawn.position;

            // When the spawn is anywhere but (1, 1, 1), the run continues from a jump's landing.
            // That jump is hidden and the road spawner rebuilds roads from there and returns the
            // car's new position. lastJumpEntered is set in the same step that moves spawn to a
            // landing.
            if (spawn.position != Vector3.one)
            {
                lastJumpEntered.gameObject.SetActive(false);
                transform.position = gameController.roadSpawner.SpawnRoadsForContinue(spawn.position);
            }
        }

        public void ResetSpawnPosition()
        {
            // Called from GameController.ResetProgress so that a new run starts from the
            // controller's position.
            spawn = gameController.transform;
        }

        private void OnTriggerEnter(Collider collider)
        {
            if (collider.CompareTag("Jump"))
            {
                Jump jump = collider.GetComponentInParent<Jump>();

                // The flag stops a second collider or a second entry from starting the same jump
                // again; Jump.OnReUse clears it.
                if (!jump.jumpTriggered)
                {
                    jump.jumpTriggered = true;
                    Transform jumpStartMarker = jump.jumpStartMarker;
                    Transform jumpEndMarker = jump.jumpEndMarker;
                    lastJumpEntered = jump;

                    // Removing the jump first means activeJumps[0], which
                    // GameController.UpdateSweetSpots reads after landing, names an upcoming jump.
                    gameController.roadSpawner.activeJumps.Remove(jump);
                    gameController.roadSpawner.BuildNextJump();
                    // A continued run restarts at this jump's landing.
                    spawn = jump.jumpEndModel.transform;

                    // The result is fixed by the speed at the moment the car enters the ramp.
                    JumpSuccess successType = gameController.speedometer.TestJumpSuccess();

                    // Stops any jump coroutine that is still running before the new one starts.
                    StopAllCoroutines();
                    StartCoroutine(UpdateCarJump(jumpStartMarker, jumpEndMarker, successType, jump));
                }
            }
            else if (collider.CompareTag("Warning") && !inJump)
            {
                // The warning only plays while the car is on the ground.
                WarningUI.Play();
            }
            else if (collider.GetComponentInParent<BackgroundSpawner>())
            {
                BackgroundSpawner backgroundSpawner = collider.GetComponentInParent<BackgroundSpawner>();
                backgroundSpawner.BuildNextBackground();
            }
            // restart if index is to large, by moving player left
            else if (collider.CompareTag("Reset"))
            {
                gameController.ResetAllPositions();
            }
            else if (collider.CompareTag("FTUE"))
            {
                gameController.roadSpawner.ReUseFTUERoad();
            }
        }

        /// <summary>
        /// Example: multiplier 1 gives index -1, which shows no trail; multiplier 2 shows trail[0].
        /// With 3 trails, multiplier 6 gives 4, which is clamped to index 2.
        /// </summary>
        public void SetTrail(int multiplier)
        {
            multiplier -= 2;

            // All trails are switched off first, so at most one is active.
            for (int i = 0; i < trail.Length; i++)
            {
                trail[i].SetActive(false);
            }

            if (multiplier != -1)
            {
                if (multiplier >= trail.Length)
                {
                    multiplier = trail.Length - 1;
                }

                trail[multiplier].SetActive(true);
                trailsSet = true;
                currentTrails = trail[multiplier].GetComponentsInChildren<TrailRenderer>();
            }
        }

        /// <summary>
        /// Wipes what the current trail has already drawn; the world shift in
        /// GameController.ResetOutOfJump uses it so the trail does not streak across the moved
        /// distance.
        /// </summary>
        public void ClearTrail()
        {
            if (currentTrails.Length >= 1)
            {
                if (currentTrails != null && trailsSet)
                {
                    for (int i = 0; i < currentTrails.Length; i++)
                    {
                        if (currentTrails[i] != null)
                        {
                            currentTrails[i].Clear();
                        }
                    }
                }
            }
        }

        private IEnumerator UpdateCarJump(Transform start, Transform end, JumpSuccess successType, Jump jump)
        {
            inJump = true;
            float lerp = 1;
            // A local copy that slows while in the air; the stored speed stays as it was, and
            // FinishJump uses that.
            float speed = this.speed;

            Vector3 endPos = end.transform.position;
            Vector3 startPos = start.transform.position;

            float startAngle = jump.jumpAngle;
            // The take-off angle is at least 10 degrees, and the landing angle mirrors it.
            if (startAngle < 10) { startAngle = 10; }
            float endAngle = -startAngle;

            if (successType == JumpSuccess.over)
            {
                // Overshoot: the end point moves 10 to 24 units further (integer Range leaves out
                // the max), and the nose dips a further 20 to 29 degrees.
                endPos += Vector3.right * UnityEngine.Random.Range(10, 25);
                endPos = new Vector3(endPos.x, 0, endPos.z);
                endAngle -= UnityEngine.Random.Range(20, 30);
            }
            else if (successType == JumpSuccess.under)
            {
                // Undershoot: the end point moves 3 to 7 units closer.
                endPos -= Vector3.right * UnityEngine.Random.Range(3, 8);
                endPos = new Vector3(endPos.x, -10, endPos.z);
                endAngle -= UnityEngine.Random.Range(20, 30);
            }
            else if (successType == JumpSuccess.perfect)
            {
                // A perfect jump adds a bonus of 100 per multiplier step; the feedback text below
                // shows that same value for every result.
                gameController.totalScore += (gameController.scoreMultiplier * 100);
            }

            jumpTextFeedback.ShowTextFeedback(successType, gameController.scoreMultiplier * 100);

            if (successType == JumpSuccess.good)
            {
                Time.timeScale = 0.65f;

                float startXRot = 0;
                float endXRot = 360;

                if (UnityEngine.Random.value < 0.5)
                {
                    startXRot = 360;
                    endXRot = 0;
                }

                // Loop mechanics for all branches: InverseLerp is 1 at the start marker and 0 at
                // the end, clamped, and lerp * 2 - 1 maps it to 1..-1. Vertical speed is linear in
                // x, which gives an arc. Example: start 0, end 20, model at x = 5 gives 0.75, so
                // it rises at 0.5; at x = 15 it falls at -0.5. The loop ends once the model
                // reaches end x.
                while (lerp != -1)
                {
                    // Slows by 0.04 per second in the air, down to no less than 0.25.
                    speed -= Time.deltaTime * 0.1f * 0.4f;

                    if (speed < 0.25f)
                    {
                        speed = 0.25f;
                    }

                    lerp = Mathf.InverseLerp(endPos.x, startPos.x, carModel.transform.position.x);

                    float zRotation = Mathf.LerpAngle(endAngle, startAngle, lerp);
                    // A full roll on the x axis; its direction is chosen at random above.
                    float xRotation = Mathf.Lerp(startXRot, endXRot, lerp);

                    carModel.transform.rotation = Quaternion.Euler(xRotation, 0, zRotation);
                    lerp = (lerp * 2) - 1;
                    carModel.transform.position += Vector3.up * lerp * Time.deltaTime * (speed * carSpeedScaleFactor);

                    yield return null;
                }
            }
            else if (successType == JumpSuccess.perfect)
            {
                Time.timeScale = 0.5f;

                while (lerp != -1)
                {
                    speed -= Time.deltaTime * 0.1f * 0.4f;

                    if (speed < 0.25f)
                    {
                        speed = 0.25f;
                    }

                    lerp = Mathf.InverseLerp(endPos.x, startPos.x, carModel.transform.position.x);

                    // Plain Lerp rather than LerpAngle, so the car spins the long way round.
                    // Example: a 20 degree jump goes from -340 to -20, a 320 degree flip.
                    float rotation = Mathf.Lerp(endAngle, -360 + startAngle, lerp);

                    carModel.transform.rotation = Quaternion.Euler(0, 0, rotation);
                    lerp = (lerp * 2) - 1;
                    carModel.transform.position += Vector3.up * lerp * Time.deltaTime * (speed * carSpeedScaleFactor);

                    yield return null;
                }
            }
            else if (successType == JumpSuccess.under)
            {
                Time.timeScale = 0.85f;

                // Here the slowdown is applied once, before the loop.
                speed -= Time.deltaTime * 0.1f * 0.4f;

                if (speed < 0.25f)
                {
                    speed = 0.25f;
                }

                while (lerp != -1)
                {
                    lerp = Mathf.InverseLerp(endPos.x, startPos.x, carModel.transform.position.x);

                    float rotation = Mathf.LerpAngle(endAngle, startAngle, lerp);

                    carModel.transform.rotation = Quaternion.Euler(0, 0, rotation);
                    lerp = (lerp * 2) - 1;

                    // The car only rises, at half the rate. As soon as the descent would begin,
                    // lerp is forced to -1 and the loop ends, handing over to the downward crash.
                    if (lerp > 0)
                    {
                        carModel.transform.position += Vector3.up * lerp * Time.deltaTime * (speed * carSpeedScaleFactor * 0.5f);
                    }
                    else
                    {
                        lerp = -1;
                    }

                    yield return null;
                }
            }
            else
            {
                while (lerp != -1)
                {
                    // Set on every frame so that it comes back after the reset below. The last
                    // fifth of the descent (lerp below -0.6) runs at normal speed.
                    Time.timeScale = 0.85f;

                    speed -= Time.deltaTime * 0.1f * 0.4f;

                    if (speed < 0.25f)
                    {
                        speed = 0.25f;
                    }

                    lerp = Mathf.InverseLerp(endPos.x, startPos.x, carModel.transform.position.x);

                    float rotation = Mathf.LerpAngle(endAngle, startAngle, lerp);

                    carModel.transform.rotation = Quaternion.Euler(0, 0, rotation);
                    lerp = (lerp * 2) - 1;

                    if (lerp < -0.6f)
                    {
                        Time.timeScale = 1;
                    }

                    carModel.transform.position += Vector3.up * lerp * Time.deltaTime * (speed * carSpeedScaleFactor);

                    yield return null;
                }

            }

            FinishJump(successType);

            yield return null;
        }

        private void PlayExplodeSound()
        {
            string baseStr = "sfx_explosion_";
            // Integer Random.Range leaves out the max, so any entry can be picked.
            string num = explodeSFX[UnityEngine.Random.Range(0, explodeSFX.Length)];
            PlaySound(baseStr + num, 1f);
        }

        public void PlayCrashSound()
        {
            string baseStr = "sfx_crash";
            string num = crashSFX[UnityEngine.Random.Range(0, crashSFX.Length)];
            PlaySound(baseStr + num, 0.5f);
        }

        private void PlaySound(string sound, float volume)
        {
            // A spatialBlend of 0 plays the clip as 2D; the request is sent as a notification
            // through GameController.Trigger.
            var properties = new AudioClipProperties(sound, 1f, false)
            {
                spatialBlend = 0f,
                volume = volume
            };

            var notification = new NotificationPlayAudioClip(properties, gameObject, 0f);
            gameController.Trigger(notification);
        }

        private void FinishJump(JumpSuccess successType)
        {
            if (successType == JumpSuccess.over)
            {
                inJump = false;
                // SetTrail(1) gives index -1, which hides every trail.
                SetTrail(1);
                PlayExplodeSound();
                // The speed passed on is the stored car speed, not the slowed copy used in the air.
                carExplode.DoExplode(speed * carSpeedScaleFactor);
                gameController.ResetGame();
                crashedOver = true;
            }
            else if (successType == JumpSuccess.under)
            {
                inJump = false;
                SetTrail(1);

                // The downward crash uses a speed of at least 0.15, so even a slow undershoot is
                // thrown.
                if (speed < 0.15f)
                {
                    carExplode.DoExplodeDown(0.15f * carSpeedScaleFactor);
                }
                else
                {
                    carExplode.DoExplodeDown(speed * carSpeedScaleFactor);
                }

                gameController.ResetGame();
            }
            else
            {
                // Realigns to the ground before inJump is cleared, so the first frame after
                // landing is not tilted for the air. The speedometer zones then follow the next
                // jump.
                AdjustCarRotation();
                inJump = false;
                gameController.UpdateSweetSpots();
            }

            // Every branch runs this, undoing the slow motion set during the jump.
            Time.timeScale = 1;
        }
    }
}
