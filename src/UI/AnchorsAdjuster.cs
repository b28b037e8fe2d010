/*
 * Keeps a RectTransform's anchors equal to two editable fields, in edit mode as well as play mode.
 */
using UnityEngine;

namespace UI
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(RectTransform))]
    public class AnchorsAdjuster : MonoBehaviour
    {
        public Vector2 anchorMin;
        public Vector2 anchorMax;
        RectTransform _rectTransform;

        /// <summary>
        /// Zeroes position and size so the rect spans exactly its anchors; equal anchors, which
        /// form a point, are replaced by a centred 0.3 to 0.7 box.
        /// </summary>
        void Awake()
        {
            _rectTransform = GetComponent<RectTransform>();
            _rectTransform.anchoredPosition = Vector2.zero;
            _rectTransform.sizeDelta = Vector2.zero;
            anchorMin = _rectTransform.anchorMin;
            anchorMax = _rectTransform.anchorMax;
            if (anchorMin == anchorMax)
            {
                anchorMin = new Vector2(0.3f, 0.3f);
                anchorMax = new Vector2(0.7f, 0.7f);
            }
        }

        /// <summary>
        /// Reapplied every frame so that field edits show at once.
        /// </summary>
        void Update()
        {
            _rectTransform.anchorMin = anchorMin;
            _rectTransform.anchorMax = anchorMax;
        }
    }
}
