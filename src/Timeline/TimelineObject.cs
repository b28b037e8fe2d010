/*
 * Defines the base for anything driven by the shared clock, and a playable version that converts
 * global time into local time before moving. Each frame, TimelinePlayableObject reads CurrentTime,
 * shows the outline material during the freeze window, and can hide itself behind the UI with its
 * collider off. It then shifts time relative to startTime and the freeze window and passes the
 * local time to OnUpdate, which subclasses override. Ground triggers set onGround and groundY,
 * which the fall formula reads, and TimelineManager restores this state through OnPlay and
 * OnReset.
 */
using UnityEngine;

namespace Timeline
{
    public abstract class TimelineObject : MonoBehaviour
    {
        /// <summary>
        /// TimelineClipUI overwrites both values when this object is listed in a non-environment
        /// clip.
        /// </summary>
        public float startTime;
        public float endTime = 5f;

        /// <summary>
        /// The base version passes global time through unchanged; TimelinePlayableObject replaces
        /// it to remap time first.
        /// </summary>
        protected virtual void Update()
        {
            OnUpdate(TimelineManager.Instance.CurrentTime);
        }
        protected abstract void OnUpdate(float currentTime);
        public abstract void OnReset();
        public virtual void OnPlay()
        {
        }
    }
    
    public class TimelinePlayableObject : TimelineObject
    {
        public bool useGravity = true;
        public Material outlineMaterial;
        /// <summary>
        /// Global-time window from x inclusive to y exclusive; the zero vector makes it empty.
        /// </summary>
        [HideInInspector] public Vector2 freezeTime = Vector2.zero;
        
        private Material _defaultMaterial;
        [HideInInspector] public bool isCoveredUI;
        
        public float moveSpeed;
        protected Vector3 initialPosition;
        protected const float Gravity = -9.81f;
        protected float fallStartY;
        /// <summary>
        /// -1 means no fall is in progress and is tested with Mathf.Approximately.
        /// </summary>
        protected float fallStartTime = -1f;
        protected bool onGround;
        protected float groundY;
        private AudioSource _fallingAudioSource;

        private void Awake()
        {
            initialPosition = transform.position;
            // A Player starts grounded at -2, an Object starts ungrounded with a floor at 0, and
            // any other tag keeps groundY 0 with onGround false.
            if (gameObject.CompareTag("Player"))
            {
                groundY = -2f;
                onGround = true;
            }else if (gameObject.CompareTag("Object"))
            {
                groundY = 0f;
            }
            _fallingAudioSource = GetComponent<AudioSource>();
            _defaultMaterial = GetComponent<Renderer>().material;
        }
        protected override void Update()
        {
            float currentTime = TimelineManager.Instance.CurrentTime;

            // At time zero the object only snaps to its start, so material, z and collider keep
            // their last state.
            if (currentTime == 0)
            {
                transform.position = initialPosition;
                return;
            }

            if (currentTime < freezeTime.y && currentTime >= freezeTime.x)
            {
                GetComponent<Renderer>().material = outlineMaterial;
            }
            else
            {
                GetComponent<Renderer>().material = _defaultMaterial;
            }

            // While the object is covered by UI inside the freeze window, it moves to z -100, its
            // collider is disabled and movement is skipped; outside that case, z and the collider
            // are restored on every frame.
            if (isCoveredUI && (currentTime < freezeTime.y && currentTime >= freezeTime.x))
            {
                transform.position = new Vector3(transform.position.x, transform.position.y, -100f);
                transform.GetComponent<Collider2D>().enabled = false;
                return;
            }
            transform.position = new Vector3(transform.position.x, transform.position.y, 0f);
            transform.GetComponent<Collider2D>().enabled = true;

            // When the freeze window lies inside the clip, the frozen span is cut out of local
            // time: with start 1, freeze 2..3 and end 5, t=1.5 gives 0.5, t=2.5 holds still and
            // t=4 gives 4-3+2-1=2.
            if (freezeTime.x >= startTime && freezeTime.y <= endTime)
            {
                if (currentTime < startTime)
                {
                    transform.position = initialPosition;
                    return;
                }
                else if (currentTime < freezeTime.x)
                {
                    currentTime -= startTime;
                }
                else if (currentTime < freezeTime.y)
                {
                    return;
                }
                else if (currentTime < endTime)
                {
                    currentTime = currentTime - freezeTime.y + freezeTime.x - startTime;
                }
                else
                {
                    return;
                }
            }
            else
            {
                // When the freeze window crosses an edge of the clip, the active span starts after
                // the window or ends at its start; with start 1, end 4 and freeze 0..2, the span
                // is 2..4 and t=3 gives local time 1.
                float newStartTime;
                float newEndTime;
                if (freezeTime.y <= endTime)
                {
                    newStartTime = Mathf.Max(startTime, freezeTime.y);
                    newEndTime = endTime;
                } else if (freezeTime.x >= startTime)
                {
                    newStartTime = startTime;
                    newEndTime = Mathf.Min(endTime, freezeTime.x);
                }
                else
                {
                    // The freeze window extends past both ends of the clip, so the object never
                    // moves.
                    return;
                }

                if (currentTime < newStartTime)
                {
                    // Unlike the first branch, this does not return: local time clamps to 0 and
                    // OnUpdate still runs.
                    transform.position = initialPosition;
                }
                else if(currentTime > newEndTime)
                {
                    return;
                }
                
                currentTime -= newStartTime;
                currentTime = Mathf.Max(0f, currentTime);
            }
            
            OnUpdate(currentTime);
        }
        
        /// <summary>
        /// fallStartTime is kept in local time. On the first ungrounded frame the current time and
        /// height are recorded, then y0 + ½gt² is applied: falling for 1 s from y 3 gives 3 - 4.905
        /// = -1.905, which stays above a groundY of -10.
        /// </summary>
        protected override void OnUpdate(float currentTime)
        {
            if (!onGround && Mathf.Approximately(fallStartTime, -1f))
            {
                fallStartTime = currentTime;
                fallStartY = transform.position.y;
            }
            
            float fallTime = 0f;
            if (!Mathf.Approximately(fallStartTime, -1f))
            {
                fallTime = currentTime - fallStartTime;
                fallTime = Mathf.Max(0f, fallTime);
            }
            
            // y = y0 + 1/2gt^2
            float yPos = fallStartY + 0.5f * Gravity * fallTime * fallTime;
            yPos = Mathf.Max(yPos, groundY);
            // With useGravity off, y stays at the starting height while x still moves.
            yPos = useGravity ? yPos : initialPosition.y;
            
            transform.position = new Vector3(
                initialPosition.x + moveSpeed * currentTime,
                yPos,
                initialPosition.z);
        }

        public override void OnPlay()
        {
            // Each Play call clears the freeze window and the cover flag set during editing.
            isCoveredUI = false;
            freezeTime = Vector2.zero;
        }

        public override void OnReset()
        {
            transform.position = initialPosition;
            GetComponent<Renderer>().material = _defaultMaterial;
            if (gameObject.CompareTag("Player"))
            {
                groundY = -2f;
                onGround = true;
            }else if (gameObject.CompareTag("Object"))
            {
                groundY = 0f;
                // An Object falls again after reset until a ground trigger grounds it, while a
                // Player starts grounded.
                onGround = false;
            }
            fallStartTime = -1f;
        }
        
        /// <summary>
        /// For a Player, ground contact also clears fallStartTime, so the next departure starts a
        /// new fall. An Object keeps its fall running and is held only by the groundY 0 clamp.
        /// </summary>
        protected virtual void OnTriggerEnter2D(Collider2D other)
        {
            if(other.CompareTag("Ground"))
            {
                onGround = true;
                if (gameObject.CompareTag("Player"))
                {
                    groundY = -2f;
                    fallStartTime = -1f;
                }else if (gameObject.CompareTag("Object"))
                {
                    groundY = 0f;
                }
            }
        }
        
        protected virtual void OnTriggerStay2D(Collider2D other)
        {
            if(other.CompareTag("Ground"))
            {
                onGround = true;
                if (gameObject.CompareTag("Player"))
                {
                    groundY = -2f;
                    fallStartTime = -1f;
                }else if (gameObject.CompareTag("Object"))
                {
                    groundY = 0f;
                }
            }
        }

        /// <summary>
        /// Leaving ground lowers the floor to -10 and sets onGround false, so the next OnUpdate
        /// records a new fall start; the falling sound plays on every exit.
        /// </summary>
        protected virtual void OnTriggerExit2D(Collider2D other)
        {
            if (other.CompareTag("Ground"))
            {
                onGround = false;
                groundY = -10f;
                _fallingAudioSource.Play();
                
                Debug.Log($"[TimelinePlayableObject] {name} left ground at t={TimelineManager.Instance.CurrentTime}");
            }
        }
    }
}
