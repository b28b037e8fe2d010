/*
 * Lets the player drag this object with the left mouse button, mapping the cursor into world space
 * at the object's own depth. A press starts a drag only when a point raycast on the "Mask" layer
 * hits this object's collider and canDrag is set. Starting a drag pauses the timeline and blocks
 * clip dragging through DraggingManager until the button is released.
 */
using UnityEngine;

namespace Mask
{
    [RequireComponent(typeof(Collider2D))]
    public class Draggable : MonoBehaviour
    {
        [HideInInspector]
        public bool canDrag = true;
        private bool _dragging;
        /// <summary>
        /// Object position minus cursor position at press time, re-added while dragging so the
        /// object keeps its grab point instead of snapping its centre to the cursor.
        /// </summary>
        private Vector3 _dragOffset;
        private Camera _camera;
        /// <summary>
        /// Distance from camera to object along z, used as the screen point's depth in
        /// ScreenToWorldPoint.
        /// </summary>
        private float _zDistance;
        private LayerMask _draggableLayer;
        
        void Awake()
        {
            _camera = Camera.main;
            if (_camera)
                _zDistance = transform.position.z - _camera.transform.position.z;
            _draggableLayer = LayerMask.GetMask("Mask");
        }

        void Update()
        {
            var mouseWorldPos = GetMouseWorldPosition();
            
            if (Input.GetMouseButtonDown(0))
            {
                // A zero direction and zero distance make this a point test that only finds
                // colliders under the cursor.
                var hit = Physics2D.Raycast(mouseWorldPos, Vector2.zero, 0f, _draggableLayer);
                if (hit.collider && hit.collider.gameObject == gameObject && canDrag)
                {
                    _dragging = true;
                    _dragOffset = transform.position - mouseWorldPos;
                    Timeline.TimelineManager.Instance.Pause();
                    DraggingManager.Instance.SetCanDragClip(false);
                }
            }

            if (_dragging && Input.GetMouseButton(0))
            {
                transform.position = mouseWorldPos + _dragOffset;
            }
            if (_dragging && Input.GetMouseButtonUp(0))
            {
                _dragging = false;
                DraggingManager.Instance.SetCanDragClip(true);
            }
        }
        
        private Vector3 GetMouseWorldPosition()
        {
            var mousePos = Input.mousePosition;
            mousePos.z = _zDistance;
            Vector3 worldPos = _camera.ScreenToWorldPoint(mousePos);
            // The object's own z is kept so dragging moves it only in x and y.
            worldPos.z = transform.position.z;
            return worldPos;
        }
    }
}
