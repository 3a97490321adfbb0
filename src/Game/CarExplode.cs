/*
 * Swaps the car's model for a physics body when a jump fails. DoExplode (overshoot) and
 * DoExplodeDown (undershoot) turn off the parent's collider, switch this Rigidbody to gravity and
 * push it with explosion and directional forces. Reset puts it back to kinematic. While
 * inExplosion is set, hard collisions play crash sounds at least 0.3 seconds apart. fRand is
 * re-rolled every frame and adds jitter to the forces.
 */
using NeonPlay;
using System.Collections;
using UnityEngine;

namespace Game
{
    public class CarExplode : MonoBehaviour, IDebugLogType
    {
        private Car car;
        [SerializeField] private GameObject explosionVFX;
        [SerializeField] private GameObject explosionTrailVFX;
        [Range(-2, 2)] public float RandomRangeMin;
        [Range(-2, 2)] public float RandomRangeMax;
        private float fRand;
        private Vector3 myPosition;
        private Rigidbody rBody;
        private BoxCollider boxCollider;

        public bool endGameReached;
        public bool inExplosion;
        private float timeSinceLastCrash;

        private void Awake()
        {
            timeSinceLastCrash = 0;
            inExplosion = false;
            rBody = GetComponent<Rigidbody>();
            boxCollider = GetComponent<BoxCollider>();
            car = GetComponentInParent<Car>();
            // The prefab references are replaced with inactive child instances, which the methods
            // below toggle.
            explosionTrailVFX = Instantiate(explosionTrailVFX, transform);
            explosionTrailVFX.SetActive(false);
            explosionVFX = Instantiate(explosionVFX, transform);
            explosionVFX.SetActive(false);
        }

        public void Reset()
        {
            inExplosion = false;
            // A previous crash's pending call must not clear the next crash's flag early.
            CancelInvoke("SetInExplosionFalse");
            timeSinceLastCrash = 0;
            // Turns the parent's collider back on, which the explode methods turn off; then the
            // body is kinematic again and rides with the car.
            transform.parent.GetComponent<BoxCollider>().enabled = true;
            rBody.isKinematic = true;
            rBody.useGravity = false;
            boxCollider.enabled = false;
            transform.position = new Vector3(transform.position.x, 0.5f, 0f);
            explosionTrailVFX.SetActive(false);
        }

        public void DisableExplodeVFX()
        {
            inExplosion = false;
            explosionTrailVFX.SetActive(false);
            explosionVFX.SetActive(false);
        }

        private void Update()
        {
            timeSinceLastCrash += Time.deltaTime;
            // The inspector limits these to -2..2; a new value is rolled every frame for the next
            // explosion.
            fRand = Random.Range(RandomRangeMin, RandomRangeMax);
        }

        private void SetInExplosionFalse()
        {
            inExplosion = false;
        }

        public void DoExplode(float carSpeed)
        {
            timeSinceLastCrash = 0;
            inExplosion = true;
            // Crash sounds stop 3 seconds after an overshoot. DoExplodeDown schedules no such
            // call, so its flag stays set until Reset or DisableExplodeVFX.
            Invoke("SetInExplosionFalse", 3f);

            transform.parent.GetComponent<BoxCollider>().enabled = false;
            myPosition = transform.position;
            rBody.isKinematic = false;
            rBody.useGravity = true;
            boxCollider.enabled = true;
            // The blast centre sits 4 units behind and 3 below the body, so it throws the body up
            // and forward; the force is about 300 and the radius about 20.
            rBody.AddExplosionForce(300 + fRand, new Vector3(myPosition.x - 4, myPosition.y - 3 + fRand, myPosition.z + fRand), 20 + fRand);
            rBody.AddForce(Vector3.right * carSpeed * 30);
            explosionVFX.transform.position = new Vector3(transform.position.x, 0.5f, transform.position.z);
            // Turning it off and then on restarts the effect even if it was already active.
            explosionVFX.SetActive(false);
            explosionVFX.SetActive(true);
            explosionTrailVFX.SetActive(false);
            explosionTrailVFX.SetActive(true);

            StartCoroutine(CrashVibrate());
        }

        public void DoExplodeDown(float carSpeed)
        {
            timeSinceLastCrash = 0;
            inExplosion = true;
            transform.parent.GetComponent<BoxCollider>().enabled = false;
            myPosition = transform.position;
            rBody.isKinematic = false;
            rBody.useGravity = true;
            boxCollider.enabled = true;
            rBody.AddExplosionForce(300 + fRand, new Vector3(myPosition.x - 4, myPosition.y - 3 + fRand, myPosition.z), 20 + fRand);
            rBody.AddForce(Vector3.right * carSpeed * 50);
            // Undershoot: a stronger forward push (50 instead of 30) plus a pull downward.
            rBody.AddForce(Vector3.down * carSpeed * 30);
        }

        IEnumerator CrashVibrate()
        {
            float time = 0;

            // Heavy haptic impact on every frame for half a second of scaled time.
            while (time < 0.5f)
            {
                HapticFeedback.ImpactVibrate(HapticFeedback.ImpactStyle.Heavy);
                time += Time.deltaTime;
                yield return null;
            }

            yield return null;
        }

        private void OnCollisionEnter(Collision collision)
        {
            if (inExplosion)
            {
                // Only impacts faster than 2 units per second play a sound, and no more than one
                // every 0.3 seconds.
                if (collision.relativeVelocity.magnitude > 2 && timeSinceLastCrash > 0.3f)
                {
                    car.PlayCrashSound();
                    timeSinceLastCrash = 0;
                }
            }
        }
    }
}
