// A plain stand-in for Unity's events, UI, event system and TextMesh Pro, written from what the game's scripts call; not Unity's code.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public abstract class UnityEventBase { }

    public class UnityEvent : UnityEventBase
    {
        private Action _calls;

        public void AddListener(Action call) => _calls += call;
        public void Invoke() => _calls?.Invoke();
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        private Action<T0> _calls;

        public void AddListener(Action<T0> call) => _calls += call;
        public void Invoke(T0 arg0) => _calls?.Invoke(arg0);
    }
}

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public UnityEvent onClick = new();
    }

    public class Slider : MonoBehaviour
    {
        /// <summary>
        /// Changing these limits does not re-clamp the stored value, unlike Unity's Slider.
        /// </summary>
        public float minValue, maxValue = 1f;
        public UnityEvent<float> onValueChanged = new();
        private float _value;

        /// Clamped to minValue..maxValue; setting it raises onValueChanged.
        public float value
        {
            get => _value;
            set
            {
                SetValueWithoutNotify(value);
                // Fires even when the clamped value is unchanged, unlike Unity's Slider, which
                // skips the event then.
                onValueChanged.Invoke(_value);
            }
        }

        public void SetValueWithoutNotify(float input) => _value = Mathf.Clamp(input, minValue, maxValue);
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public Vector2 delta;
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public enum EventTriggerType
    {
        EndDrag
    }

    public class EventTrigger : MonoBehaviour
    {
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new();
        }

        public List<Entry> triggers = new();
    }
}

namespace TMPro
{
    public struct TMP_CharacterInfo
    {
        public bool isVisible;
        public int vertexIndex;
    }

    public class TMP_TextInfo
    {
        public int characterCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
    }

    public class TMP_Text : MonoBehaviour
    {
        public string text = "";
        public TMP_TextInfo textInfo { get; } = new();
        public Mesh mesh { get; } = new();
        public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>();

        /// Lays the text out in one row: a quad of four vertices for each character, none for whitespace.
        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
        {
            // Both arguments are ignored, and each glyph is a fixed 10-unit square rather than
            // sized from a font as in TextMesh Pro.
            var vertices = new List<Vector3>();
            textInfo.characterCount = text.Length;
            textInfo.characterInfo = new TMP_CharacterInfo[text.Length];
            for (int i = 0; i < text.Length; i++)
            {
                var visible = !char.IsWhiteSpace(text[i]);
                textInfo.characterInfo[i] = new TMP_CharacterInfo { isVisible = visible, vertexIndex = vertices.Count };
                if (visible)
                {
                    vertices.AddRange(new[] { new Vector3(i * 10f, 0f), new Vector3(i * 10f, 10f), new Vector3(i * 10f + 10f, 10f), new Vector3(i * 10f + 10f, 0f) });
                }
            }
            mesh.vertices = vertices.ToArray();
        }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
