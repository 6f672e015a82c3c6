/*
 * Moves a physics object through three phases: it rises to a random height, then spins forever
 * about a random axis, and when released it falls back under physics. Update runs only one branch
 * each frame, in this order: rotation, then lifting, then the settle timer. Once rotation starts,
 * the object stops rising. After StopLifting, a hit against layer 10 starts a timer, and when the
 * timer runs out the rigidbody is frozen as kinematic. Awake arms the same timer with a shorter
 * delay, so a freshly spawned object settles too.
 */
using UnityEngine;

namespace Anomalies
{
    public class ObjectLifter : CachedMonoBehaviour
    {
        public float MinLiftHeight = 1.0f;
        public float MaxLiftHeight = 5.0f;
        public float MinLiftSpeed = 1.0f;
        public float MaxLiftSpeed = 3.0f;
        public float MinRotationSpeed = 10f;
        public float MaxRotationSpeed = 90f;
        public bool UseXAxis = true;
        public bool UseYAxis = true;
        public bool UseZAxis = true;

        private Vector3 rotationVector = Vector3.one;
        private bool rigBodyEnabled = true;
        private bool liftingStarted;
        private bool rotationStarted;
        private float liftingSpeed = 1.0f;
        private float desiredHeight;
        private float rotationSpeed;
        private Collider myCollider;
        private Rigidbody rigBody;
        /// <summary>
        /// Seconds the object rests after touching the world before its rigidbody is frozen.
        /// </summary>
        private const float rigBodyTimer = 2.0f;
        private float curTimer = rigBodyTimer;
        private bool timerStarted;
        private const int WorldCollisionLayerIndex = 10;

        public void Awake()
        {
            rigBody = rigidbody;
            // The first settle uses a quarter of the delay (0.5 s). Unlike the collision path, it
            // needs no contact first.
            curTimer = rigBodyTimer / 4f;
            timerStarted = true;
        }

        public void Update()
        {
            if (rotationStarted)
            {
                CachedTransform.rotation *= Quaternion.AngleAxis(Time.deltaTime * rotationSpeed, rotationVector);
            }
            else if (liftingStarted)
            {
                // desiredHeight holds the height still to climb. Example: speed 2 and height 3
                // switch to rotation after about 1.5 s of frames.
                float upDelta = liftingSpeed * Time.deltaTime;
                CachedTransform.position = CachedTransform.position + Vector3.up * upDelta;
                desiredHeight -= upDelta;
                if (desiredHeight <= 0)
                {
                    rotationStarted = true;
                }
            }
            else if (timerStarted && rigBody != null && curTimer > 0)
            {
                curTimer -= Time.deltaTime;
                if (curTimer <= 0)
                {
                    rigBody.velocity = new Vector3(0f, 0f, 0f);
                    rigBody.useGravity = false;
                    rigBody.detectCollisions = true;
                    rigBody.isKinematic = true;
                }
            }

        }

        public void StartLifting()
        {
            // Speed, height, spin axis and spin rate are all picked fresh on each call. Axes that
            // are switched off get a 0 component before the vector is normalized.
            liftingSpeed = Random.Range(MinLiftSpeed, MaxLiftSpeed);
            desiredHeight = Random.Range(MinLiftHeight, MaxLiftHeight);
            liftingStarted = true;

            rotationVector = new Vector3(
                UseXAxis ? Random.Range(-1f, 1f) : 0f,
                UseYAxis ? Random.Range(-1f, 1f) : 0f,
                UseZAxis ? Random.Range(-1f, 1f) : 0f).normalized;
            rotationSpeed = Random.Range(MinRotationSpeed, MaxRotationSpeed);
            myCollider = gameObject.collider;
            // The collider is turned off and the body made kinematic so physics cannot fight the
            // scripted movement.
            myCollider.enabled = false;
            if (rigBody != null)
            {
                rigBody.useGravity = false;
                rigBody.isKinematic = true;
                rigBody.detectCollisions = false;
                // Cancels any pending settle timer so it cannot freeze the body partway through a
                // lift.
                timerStarted = false;
            }
        }

        public void StopLifting()
        {
            // myCollider is only assigned in StartLifting, so this method expects StartLifting to
            // have run first.
            myCollider.enabled = true;
            liftingStarted = false;
            rotationStarted = false;
            if (rigBody != null)
            {
                rigBody.useGravity = true;
                rigBody.isKinematic = false;
                rigBody.detectCollisions = true;
                // Resetting the flag re-arms OnCollisionEnter, so the next world hit starts a full
                // two-second settle.
                timerStarted = false;
            }
        }

        public void OnCollisionEnter(Collision col)
        {
            // Only a resting object with no timer armed reacts, and only to the world collision
            // layer. Hits during lifting, during spinning, or after a freeze are ignored.
            if (!rotationStarted && !liftingStarted && !timerStarted && col.gameObject.layer == WorldCollisionLayerIndex)
            {
                timerStarted = true;
                curTimer = rigBodyTimer;
            }
        }
	}
}
