/*
 * Singleton that switches canDrag on the scene's Draggable mask, its resize handles and every
 * timeline clip UI. The objects are gathered once in Start, so ones created later are not
 * affected.
 */
using System.Collections.Generic;
using Timeline;
using UnityEngine;

namespace Mask
{
    public class DraggingManager : MonoBehaviour
    {
        public static DraggingManager Instance { get; private set; }
        
        private Draggable _mask;
        private readonly List<ResizeHandle> _resizeHandles = new();
        private readonly List<TimelineClipUI> _clipsUI = new();
        

        void Awake()
        {
            // A second instance destroys its own game object, leaving the first as Instance.
            if (Instance)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;
        }

        void Start()
        {
            _mask = FindObjectOfType<Draggable>();
            _resizeHandles.AddRange(FindObjectsOfType<ResizeHandle>());
            _clipsUI.AddRange(FindObjectsOfType<TimelineClipUI>());
        }

        /// <summary>
        /// The mask and its resize handles share one switch, so moving and resizing are allowed or
        /// blocked together.
        /// </summary>
        public void SetCanDragMask(bool canDrag)
        {
            _mask.canDrag = canDrag;
            foreach (var resizeHandle in _resizeHandles)
            {
                resizeHandle.canDrag = canDrag;
            }
        }
        
        public void SetCanDragClip(bool canDrag)
        {
            foreach (var clip in _clipsUI)
            {
                clip.canDrag = canDrag;
            }
        }
    }
}
