/*
 * Keeps four named child handles at the corners of a target, following its position and local
 * scale in LateUpdate. Awake sets all four handles to one uniform scale. The resize limits and
 * target here are copied by each ResizeHandle in its own Awake.
 */
using UnityEngine;

namespace Mask
{
    public class ResizeHandlesRoot : MonoBehaviour
    {
        [Header("Handle Settings")] 
        public float handleScale = 0.1f;
        public float handleOffset;

        [Header("Resize Settings")] 
        public float minScale = 0.3f;
        public float maxScale = 5f;
        public float scaleSpeed = 0.01f;

        public Transform target;

        private Transform _handleLT, _handleRT, _handleLB, _handleRB;

        void Awake()
        {
            // The children must carry exactly these names, because the lines below use the results
            // without a null check.
            _handleLT = transform.Find("ResizeHandle_LT");
            _handleRT = transform.Find("ResizeHandle_RT");
            _handleLB = transform.Find("ResizeHandle_LB");
            _handleRB = transform.Find("ResizeHandle_RB");

            _handleLT.localScale = new Vector3(handleScale, handleScale, handleScale);
            _handleRT.localScale = new Vector3(handleScale, handleScale, handleScale);
            _handleLB.localScale = new Vector3(handleScale, handleScale, handleScale);
            _handleRB.localScale = new Vector3(handleScale, handleScale, handleScale);
        }

        void LateUpdate()
        {
            // LateUpdate runs after Update and the mouse callbacks, so it sees the position and
            // scale set this frame by Draggable and ResizeHandle.
            transform.position = target.position;
            
            var scale = target.localScale;

            // Offsets use half the target's local scale, so they land on the corners when the
            // target is one unit wide and tall at scale 1 and this root is unscaled. Example:
            // scale (2, 1) with handleOffset 0.1 puts this handle at (-1.1, 0.6).
            _handleLT.localPosition = new Vector3(-scale.x / 2f - handleOffset, (scale.y / 2f + handleOffset), 0);
            _handleRT.localPosition = new Vector3(scale.x / 2f + handleOffset, (scale.y / 2f + handleOffset), 0);
            _handleLB.localPosition = new Vector3(-scale.x / 2f - handleOffset, (-scale.y / 2f - handleOffset), 0);
            _handleRB.localPosition = new Vector3(scale.x / 2f + handleOffset, (-scale.y / 2f - handleOffset), 0);
        }
    }
}
