/*
 * Freezes timeline objects that the mask covers, inside the mask's own time window. Each OnUpdate
 * recomputes whether any "sound"-tagged collider lies fully inside the mask and publishes it as
 * the static IsSoundMasked. It also puts the mask at z = -100 outside [startTime, endTime] and at
 * z = 0 inside it. It then turns the mask's horizontal overlap with each timeline clip rectangle
 * into a time range written as freezeTime on that clip's playable objects. While the timeline
 * plays, trigger callbacks also freeze "Object" and "Player" colliders fully inside the mask from
 * the current time to endTime. OnReset clears the trigger set and repeats the clip pass.
 */
using System.Collections.Generic;
using Timeline;
using UnityEngine;

namespace Mask
{
    public class FreezeCovered : TimelineObject
    {
        /// <summary>
        /// Static, so other components such as BridgeCollapseObject read one shared value; with
        /// several instances the last writer wins.
        /// </summary>
        public static bool IsSoundMasked { get; private set; }
        private readonly List<RectTransform> _clipRects = new();
        private Collider2D _collider;
        /// <summary>
        /// Playable objects already frozen by trigger contact; the membership check stops
        /// OnTriggerStay2D from moving their freeze start forward on every physics step.
        /// </summary>
        private HashSet<TimelinePlayableObject> _coveredObjects;

        protected void Awake()
        {
            _collider = GetComponent<Collider2D>();
            _coveredObjects = new HashSet<TimelinePlayableObject>();
        }

        void Start()
        {
            foreach (var clip in FindObjectsOfType<TimelineClipUI>())
            {
                _clipRects.Add(clip.GetComponent<RectTransform>());
            }
        }

        protected override void OnUpdate(float currentTime)
        {
            // Recomputed on every update, replacing whatever the trigger callbacks set since the
            // last one.
            IsSoundMasked = CheckSoundMaskedNow();
            
            // Example: with startTime 2 and endTime 5, the mask sits at z = -100 at time 1 and at
            // z = 0 at time 3; both bounds count as inside.
            if (currentTime < startTime || currentTime > endTime)
            {
                transform.position = new Vector3(transform.position.x, transform.position.y, -100);
            }
            else
            {
                transform.position = new Vector3(transform.position.x, transform.position.y, 0);
            }
            
            foreach (var clipRect in _clipRects)
            {
                var coveredTimeRange = GetCoveredTimeRange(clipRect);
                // Vector2.zero means the mask does not span the clip vertically, so that clip is
                // skipped.
                if (coveredTimeRange == Vector2.zero) continue;

                var clipUI = clipRect.GetComponent<TimelineClipUI>();
                
                foreach (var timelineObject in clipUI.clip.timelineObjects)
                {
                    var playableObject = timelineObject as TimelinePlayableObject;
                    if (!playableObject) continue;
                    
                    // The flag is only set here and is never cleared in this class.
                    playableObject.isCoveredUI = true;
                    playableObject.freezeTime = coveredTimeRange;
                    Debug.Log($"Object {playableObject.name} is frozen from {playableObject.freezeTime.x} to {playableObject.freezeTime.y}");

                }
            }
        }
        
        public override void OnReset()
        {
            transform.position = new Vector3(transform.position.x, transform.position.y, 0);

            // Emptying the set lets objects be frozen again by trigger contact on the next play.
            _coveredObjects.Clear();
            IsSoundMasked = CheckSoundMaskedNow();

            foreach (var clipRect in _clipRects)
            {
                var coveredTimeRange = GetCoveredTimeRange(clipRect);
                if (coveredTimeRange == Vector2.zero) continue;

                var clipUI = clipRect.GetComponent<TimelineClipUI>();

                foreach (var timelineObject in clipUI.clip.timelineObjects)
                {
                    var playableObject = timelineObject as TimelinePlayableObject;
                    if (!playableObject) continue;

                    playableObject.isCoveredUI = true;
                    playableObject.freezeTime = coveredTimeRange;
                    Debug.Log($"Object {playableObject.name} is frozen from {playableObject.freezeTime.x} to {playableObject.freezeTime.y}");
                }
            }
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            // Contacts are ignored while paused, so while paused only the clip pass in OnUpdate
            // freezes anything.
            if (!TimelineManager.Instance.IsPlaying) return;
            TryAddCoveredObject(other);
        }

        private void OnTriggerStay2D(Collider2D other)
        {
            if (!TimelineManager.Instance.IsPlaying) return;
            TryAddCoveredObject(other);
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            if (!TimelineManager.Instance.IsPlaying) return;
            TryRemoveCoveredObject(other);
        }

        private void TryAddCoveredObject(Collider2D other)
        {
            // Sound colliders only toggle IsSoundMasked and are never added to the covered set.
            if (other.CompareTag("sound"))
            {
                if (!IsFullyCovered(other)) return;

                if (!IsSoundMasked)
                {
                    IsSoundMasked = true;
                    Debug.Log("[MASK] Sound masked");
                }
                return;
            }
            
            if (!other.CompareTag("Object") && !other.CompareTag("Player")) return;

            // Creates the set lazily if it is still null when a trigger fires.
            _coveredObjects ??= new HashSet<TimelinePlayableObject>();
            if (_coveredObjects.Contains(other.GetComponent<TimelinePlayableObject>())) return;
            if (IsFullyCovered(other))
            {
                var playableObject = other.GetComponent<TimelinePlayableObject>();
                // The freeze runs from the later of startTime and the current time until endTime.
                // Example: startTime 2, endTime 6, current time 3.5 gives (3.5, 6).
                playableObject.freezeTime = new Vector2(Mathf.Max(startTime, TimelineManager.Instance.CurrentTime), endTime);
                _coveredObjects.Add(playableObject);
                Debug.Log($"Object {other.name} is frozen from {playableObject.freezeTime.x} to {playableObject.freezeTime.y}");
            }
        }

        private void TryRemoveCoveredObject(Collider2D other)
        {
            // Any sound collider leaving clears the flag, even if another sound collider is still
            // inside; the next OnUpdate recomputes it.
            if (other.CompareTag("sound"))
            {
                if (IsSoundMasked)
                {
                    IsSoundMasked = false;
                    Debug.Log("[MASK] Sound unmasked");
                }
                return;
            }
            
            if (!other.CompareTag("Object") && !other.CompareTag("Player")) return;
            
            // Removal only drops the object from the set and leaves its freezeTime unchanged; the
            // object can then be frozen again when it re-enters.
            if (!_coveredObjects.Contains(other.GetComponent<TimelinePlayableObject>())) return;
            var playableObject = other.GetComponent<TimelinePlayableObject>();
            _coveredObjects.Remove(playableObject);
            Debug.Log($"Object {other.name} is unfrozen.");
        }

        /// <summary>
        /// Compares axis-aligned bounding boxes, so a rotated collider is judged by its enclosing
        /// box, and both corners of the other box must lie inside the mask's box.
        /// </summary>
        private bool IsFullyCovered(Collider2D other)
        {
            Bounds maskBounds = _collider.bounds;
            Bounds otherBounds = other.bounds;

            return maskBounds.Contains(otherBounds.min) && maskBounds.Contains(otherBounds.max);
        }

        /// <summary>
        /// Scans every Collider2D in the scene on each call, so its cost grows with the collider
        /// count.
        /// </summary>
        private bool CheckSoundMaskedNow()
        {
            foreach (var col in FindObjectsOfType<Collider2D>())
            {
                if (!col) continue;
                if (!col.CompareTag("sound")) continue;
                if (IsFullyCovered(col)) return true;
            }
            return false;
        }

        private bool IsFullyCovered(RectTransform other)
        {
            Bounds maskBounds = _collider.bounds;
            Bounds worldBounds = new();
            // The rect's corners are moved to world space and their z is set to 0 before the
            // containment test.
            worldBounds.min = other.TransformPoint(other.rect.min);
            worldBounds.max = other.TransformPoint(other.rect.max);
            
            return maskBounds.Contains(new Vector3(worldBounds.min.x, worldBounds.min.y, 0)) &&
                   maskBounds.Contains(new Vector3(worldBounds.max.x, worldBounds.max.y, 0));
        }

        /// <summary>
        /// Trims 0.3 from the top of the clip's world rectangle. The mask must reach strictly below
        /// and above that trimmed rectangle, or zero is returned. The mask's x overlap is then
        /// scaled to the clip's width and mapped onto the clip's time span. Example: clip x 0 to 10
        /// with times 4 to 8 and mask x 2.5 to 20 gives startX 2.5 and endX 10. That normalises to
        /// 0.25 and 1, so the result is (5, 8).
        /// </summary>
        private Vector2 GetCoveredTimeRange(RectTransform other)
        {
            Bounds maskBounds = _collider.bounds;
            Bounds worldBounds = new();
            worldBounds.min = other.TransformPoint(other.rect.min);
            worldBounds.max = other.TransformPoint(other.rect.max);
            
            var clipBounds = new Bounds
            {
                min = new Vector3(worldBounds.min.x, worldBounds.min.y, 0),
                max = new Vector3(worldBounds.max.x, worldBounds.max.y - 0.3f, 0)
            };
            if (maskBounds.min.y < clipBounds.min.y && maskBounds.max.y > clipBounds.max.y)
            {
                var startX = Mathf.Max(maskBounds.min.x, clipBounds.min.x);
                var endX = Mathf.Min(maskBounds.max.x, clipBounds.max.x);

                var normalizedStart = (startX - clipBounds.min.x) / (clipBounds.max.x - clipBounds.min.x);
                var normalizedEnd = (endX - clipBounds.min.x) / (clipBounds.max.x - clipBounds.min.x);

                var clip = other.GetComponent<TimelineClipUI>().clip;
                var start = clip.startTime + normalizedStart * (clip.endTime - clip.startTime);
                var end = clip.startTime + normalizedEnd * (clip.endTime - clip.startTime);
                
                return new Vector2(start, end);
            }
            return Vector2.zero;
        }
    }
}
