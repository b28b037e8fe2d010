/*
 * Acts as the single scrubber: the UI Slider mirrors CurrentTime every frame unless the user is
 * dragging it. A user change pauses the timeline and writes CurrentTime, capped blockTime seconds
 * before maxTime. It also exposes its RectTransform anchor span, which TimelineClipUI uses to
 * place clips.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Timeline
{
    public class TimelineSlider : MonoBehaviour
    {
        public static TimelineSlider Instance;
        public float blockTime = 1f;
        private bool _isDragging;

        private Slider _slider;
        private RectTransform _rectTransform;

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                Destroy(gameObject);
            }
            _rectTransform = GetComponent<RectTransform>();
        }

        private void Start()
        {
            _slider = GetComponent<Slider>();
            _slider.minValue = 0f;
            _slider.maxValue = TimelineManager.Instance.maxTime;
            _slider.onValueChanged.AddListener(OnSliderValueChanged);
            
            // The EndDrag listener is added at runtime and clears _isDragging.
            var trigger = gameObject.AddComponent<EventTrigger>();
            var entry = new EventTrigger.Entry
            {
                eventID = EventTriggerType.EndDrag
            };
            entry.callback.AddListener(_ => OnDragEnd());
            trigger.triggers.Add(entry);
        }

        private void Update()
        {
            // _isDragging also drops as soon as the left button is up, so a click that changes the
            // value without a drag still lets the slider follow the clock again.
            _isDragging &= Input.GetMouseButton(0);
            if (_isDragging) return;
            // SetValueWithoutNotify keeps OnSliderValueChanged from firing, since that handler
            // would pause the timeline.
            _slider.SetValueWithoutNotify(TimelineManager.Instance.CurrentTime);
        }
        
        private void OnSliderValueChanged(float value)
        {
            _isDragging = true;
            TimelineManager.Instance.Pause();
            
            // With maxTime 5 and blockTime 1, a value of 4.6 sets CurrentTime to 4; the handle
            // stays at 4.6 until dragging ends and Update resyncs it.
            float latestTime = TimelineManager.Instance.maxTime - blockTime;
            if (value > latestTime)
            {
                value = latestTime;
            }
            TimelineManager.Instance.CurrentTime = value;
        }

        private void OnDragEnd()
        {
            _isDragging = false;
        }

        /// <summary>
        /// Width in normalised anchor units of the parent, not pixels.
        /// </summary>
        public float GetTimelineWidth()
        {
            return _rectTransform.anchorMax.x - _rectTransform.anchorMin.x;
        }

        public float GetTimelineStartX()
        {
            return _rectTransform.anchorMin.x;
        }
    }
}
