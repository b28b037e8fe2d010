/*
 * Runs the level's single clock: while playing, Update advances CurrentTime by frame time and
 * clamps it to 0..maxTime, and the Space key either starts playback from zero or resets to zero.
 * Play and Pause toggle the Flag's collider together with IsPlaying. Play and Reset notify every
 * TimelineObject collected in Start. After more than two resets, originalText is hidden and the
 * hint is shown.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Timeline
{
    public class TimelineManager : MonoBehaviour
    {
        public static TimelineManager Instance;
        public float maxTime = 5f;
        public float dragSpeed = 3f;
        private int _resetCount;
        public bool IsPlaying { get; private set; }
        public float CurrentTime { get; set; }

        private readonly List<TimelineObject> _timelineObjects = new();
        public GameObject hint;
        public GameObject originalText;
        private Collider2D _flagCollider;

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                // A second manager destroys its own GameObject, so the first one stays as
                // Instance.
                Destroy(gameObject);
            }

            if (hint)
            {
                hint.SetActive(false);
            }
        }

        private void Start()
        {
            _flagCollider = FindObjectOfType<Flag>().GetComponent<Collider2D>();
            _timelineObjects.AddRange(FindObjectsOfType<TimelineObject>());
        }

        private void Update()
        {
            // _resetCount includes Reset calls made from other scripts; from the third reset
            // onward, this runs every frame.
            if (_resetCount > 2)
            {
                if (originalText)
                {
                    originalText.SetActive(false);
                }

                if (hint)
                {
                    hint.SetActive(true);
                }
            }
            
            if(Input.GetKeyDown(KeyCode.Space))
            {
                // The key checks CurrentTime, not IsPlaying, so any nonzero paused time (for
                // example after a slider drag or a death pause) resets instead of resuming.
                if(CurrentTime != 0)
                {
                    Reset();
                }
                else
                {
                    Play();
                }
            }
            
            
            if (!IsPlaying)
            {
                return;
            }
            // Reaching maxTime holds the time at maxTime but leaves IsPlaying true.
            CurrentTime += Time.deltaTime;
            CurrentTime = Mathf.Clamp(CurrentTime, 0f, maxTime);
        }

        private void Play()
        {
            IsPlaying = true;
            _flagCollider.enabled = true;
            foreach (var obj in _timelineObjects)
            {
                obj.OnPlay();
            }
        }
        public void Pause()
        {
            IsPlaying = false;
            _flagCollider.enabled = false;
        }

        public void Reset()
        {
            // Time is cleared before the objects are notified, so each OnReset and the next Update
            // see CurrentTime 0.
            CurrentTime = 0f;
            Pause();
            foreach (var obj in _timelineObjects)
            {
                obj.OnReset();
            }

            _resetCount++;
        }
    }
}
