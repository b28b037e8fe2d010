/*
 * Moves the player along the timeline: x advances at moveSpeed from the start position, and once
 * local time passes jumpStartTime the player leaves the ground and y follows a fall arc plus a
 * linear upward term. It reuses the base class's fall state (the -1 sentinel in fallStartTime,
 * fallStartY, onGround, groundY), which the ground triggers and OnReset update.
 */
using UnityEngine;

namespace Timeline
{
    public class PlayerObject : TimelinePlayableObject
    {
        public float jumpSpeed = 5f;
        public float jumpStartTime;

        private bool _isJumping;
        private bool _hasLanded;
        protected override void OnUpdate(float currentTime)
        {
            if (currentTime > jumpStartTime && !_isJumping)
            {
                _isJumping = true;
                onGround = false;
                fallStartTime = -1f;
            }
            // _hasLanded latches true on the first frame after the jump starts where a ground
            // trigger has set onGround again, and only OnReset clears it.
            _hasLanded |= _isJumping && onGround;
            
            if (!onGround && Mathf.Approximately(fallStartTime, -1f))
            {
                fallStartTime = currentTime;
                fallStartY = transform.position.y;
            }
            
            float fallTime = 0f;
            if (!Mathf.Approximately(fallStartTime, -1f))
            {
                fallTime = currentTime - fallStartTime;
                fallTime = Mathf.Max(0f, fallTime);
            }
            
            // With jumpSpeed 5, jumpStartTime 0 and the fall starting at t=0 from y=-2, at t=0.5
            // this gives -2 - 1.226 + 2.5 = -0.726; after landing, the upward term drops out.
            float yPos = fallStartY + 0.5f * Gravity * fallTime * fallTime + (_hasLanded ? 0f : jumpSpeed * Mathf.Max(0f, currentTime - jumpStartTime));
            yPos = Mathf.Max(yPos, groundY);
            // While grounded, the computed arc is discarded and y snaps to groundY.
            yPos = onGround ? groundY : yPos;
            
            transform.position = new Vector3(
                initialPosition.x + moveSpeed * currentTime,
                yPos, 
                initialPosition.z);
        }

        public override void OnReset()
        {
            base.OnReset();
            _isJumping = false;
            _hasLanded = false;
        }
    }
}
