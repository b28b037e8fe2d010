/*
 * A corner handle that scales a target transform as the mouse is dragged. It works out its corner
 * from its own name and reads its limits and target from the ResizeHandlesRoot on its parent.
 * Scale comes from the total screen-space mouse movement since the press applied to the scale at
 * press time, so nothing builds up frame by frame. While dragging it pauses the timeline and
 * blocks clip dragging, and release allows clip dragging again.
 */
using Timeline;
using UnityEngine;

namespace Mask
{
    public class ResizeHandle : MonoBehaviour
    {
        private enum HandleType { LT, RT, LB, RB }
        private HandleType _handleType;
        private Transform _target;
        private float _minScale = 0.3f;
        private float _maxScale = 5f;
        private float _scaleSpeed = 0.01f;
        
        [HideInInspector]
        public bool canDrag = true;

        private bool _dragging;
        private Vector3 _startMouse;
        private Vector3 _startScale;

        void Awake()
        {
            // Checks run in this order and the first substring found wins; a name containing none
            // of them throws.
            if (name.Contains("LT")) _handleType = HandleType.LT;
            else if (name.Contains("RT")) _handleType = HandleType.RT;
            else if (name.Contains("LB")) _handleType = HandleType.LB;
            else if (name.Contains("RB")) _handleType = HandleType.RB;
            else throw new System.Exception("Invalid handle name: " + name);
            
            var root = transform.parent.GetComponent<ResizeHandlesRoot>();
            _minScale = root.minScale;
            _maxScale = root.maxScale;
            _scaleSpeed = root.scaleSpeed;
            _target = root.target;
        }

        void OnMouseDown()
        {
            if (!canDrag) return;
            
            _dragging = true;
            _startMouse = Input.mousePosition;
            _startScale = _target.localScale;
        }

        void OnMouseDrag()
        {
            if (!_dragging) return;
            
            // Called on every drag frame, not only when the drag starts.
            TimelineManager.Instance.Pause();
            DraggingManager.Instance.SetCanDragClip(false);
            
            var delta = Input.mousePosition - _startMouse;
            // Handles named RT or RB grow with rightward motion and the others with leftward; LT
            // and RT grow with upward motion. Example: an RB handle at start scale 1 and speed
            // 0.01, moved 50 px right and 20 px up, gives x = 1 + 50 × 0.01 = 1.5 and y = 1 − 20 ×
            // 0.01 = 0.8, each clamped to [min, max].
            var signX = _handleType == HandleType.RT || _handleType == HandleType.RB ? 1f : -1f;
            var signY = _handleType == HandleType.LT || _handleType == HandleType.RT ? 1f : -1f;

            var newScaleX = Mathf.Clamp(_startScale.x + delta.x * signX * _scaleSpeed, _minScale, _maxScale);
            var newScaleY = Mathf.Clamp(_startScale.y + delta.y * signY * _scaleSpeed, _minScale, _maxScale);

            _target.localScale = new Vector3(newScaleX, newScaleY, _startScale.z);
        }

        void OnMouseUp()
        {
            // Runs even when canDrag blocked the press, so clip dragging is always switched back
            // on at release.
            DraggingManager.Instance.SetCanDragClip(true);
            _dragging = false;
        }
    }
}
