/*
 * A draggable UI block that holds a time window on the timeline and copies it to the
 * TimelineObjects it lists, unless it is an environment clip. Dragging shifts both ends by the
 * same amount, pushes the window back inside 0..maxTime without changing its length, then
 * repositions the block by writing anchor values. Those anchors are derived from the
 * TimelineSlider's anchor span, so the block's placement follows the slider's RectTransform.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UI;

namespace Timeline
{
    [System.Serializable]
    public class TimelineClip
    {
        public float startTime;
        public float endTime = 5f;
        public List<TimelineObject> timelineObjects = new();
    }
    
    // 时间轴片段UI
    public class TimelineClipUI : MonoBehaviour, IDragHandler
    {
        [HideInInspector] public bool canDrag = true;
        public bool isEnvironmentClip;
        public TimelineClip clip;

        private RectTransform _rect;

        private void Awake()
        {
            // The AnchorsAdjuster on this object is disabled here, and UpdateVisual sets the
            // anchors directly.
            var anchorsAdjuster = GetComponent<AnchorsAdjuster>();
            anchorsAdjuster.enabled = false;
        }

        private void Start()
        {
            // Start is clamped first so that end can be clamped against it: with maxTime 5, start
            // 6 and end 8 become 5 and 5.
            clip.startTime = Mathf.Clamp(clip.startTime, 0, TimelineManager.Instance.maxTime);
            clip.endTime = Mathf.Clamp(clip.endTime, clip.startTime, TimelineManager.Instance.maxTime);
            UpdateObjectsInClip();
            
            _rect = GetComponent<RectTransform>();
            UpdateVisual();
        }

        public void OnDrag(PointerEventData eventData)
        {
            if(!canDrag) return;
            TimelineManager.Instance.Pause();
            
            float maxTime = TimelineManager.Instance.maxTime;
            // The pointer's pixel delta is divided by the slider's anchor width and scaled by
            // maxTime, 1/1000 and dragSpeed: a delta of 10 with width 0.5, maxTime 5 and dragSpeed
            // 3 gives 10/0.5*5/1000*3 = 0.3 seconds.
            float timeDelta = eventData.delta.x / TimelineSlider.Instance.GetTimelineWidth() * maxTime / 1000 * TimelineManager.Instance.dragSpeed;
            UpdateTime(timeDelta, maxTime);
            UpdateVisual();
        }
        
        public void OnDrop(PointerEventData eventData)
        {
        }

        private void UpdateTime(float timeDelta, float maxTime)
        {
            clip.startTime += timeDelta;
            clip.endTime += timeDelta;
            
            // Border
            if (clip.startTime < 0)
            {
                // Both ends shift by the overshoot so the length is kept: start -0.5 and end 1.5
                // become 0 and 2.
                clip.endTime -= clip.startTime;
                clip.startTime = 0;
            }

            if (clip.endTime > maxTime)
            {
                // The same shift applies at the right edge: with maxTime 5, start 4 and end 5.5
                // become 3.5 and 5.
                clip.startTime -= clip.endTime - maxTime;
                clip.endTime = maxTime;
            }
            
            // Update timelineObjects in Clip
            UpdateObjectsInClip();
        }
        
        // Update Clip Visible
        private void UpdateVisual()
        {
            float maxTime = TimelineManager.Instance.maxTime;
            float timelineWidth = TimelineSlider.Instance.GetTimelineWidth();
            
            // The time fraction is scaled to the slider's anchor width and then offset by its left
            // anchor: start 1 of maxTime 5 on width 0.5 starting at 0.2 gives anchorMin.x 0.3.
            float interpolationStart = clip.startTime / maxTime * timelineWidth;
            float interpolationEnd = clip.endTime / maxTime * timelineWidth;
            
            _rect.anchorMin = new Vector2(interpolationStart + TimelineSlider.Instance.GetTimelineStartX(), _rect.anchorMin.y);
            _rect.anchorMax = new Vector2(interpolationEnd + TimelineSlider.Instance.GetTimelineStartX(), _rect.anchorMax.y);
        }

        private void UpdateObjectsInClip()
        {
            // Environment clips move only their own block, and their objects keep their own times.
            if(isEnvironmentClip) return;
            
            foreach (var t in clip.timelineObjects)
            {
                t.startTime = clip.startTime;
                t.endTime = clip.endTime;
            }
        }
    }
}
