/*
 * Makes a platform oscillate vertically around its start position, using the local time that the
 * base Update has already remapped for the clip and freeze window. Only the vertical offset
 * sin(t·moveSpeed)·moveRange changes. A Player collider that touches it is parented to the
 * platform and unparented when it leaves.
 */
using UnityEngine;

namespace Timeline
{
    public class VerticalPingPongPlatform : TimelinePlayableObject
    {
        [Header("往返移动设置")]
        public float moveRange = 3f;

        private Rigidbody2D _rb;

        private void Start()
        {
            _rb = GetComponent<Rigidbody2D>();

            if (_rb != null)
            {
                // A kinematic body with full kinematic contacts still reports collisions with
                // other kinematic and static bodies.
                _rb.bodyType = RigidbodyType2D.Kinematic;
                _rb.useFullKinematicContacts = true;
            }
        }

        protected override void OnUpdate(float currentTime)
        {
            // With moveSpeed 2 and moveRange 3, at t≈0.785 sin(1.57)≈1, giving an offset of 3
            // above the start.
            float offset = Mathf.Sin(currentTime * moveSpeed) * moveRange;
            Vector3 newPosition = initialPosition + new Vector3(0, offset, 0);

            if (_rb != null)
            {
                // When a Rigidbody2D is present, the move goes through MovePosition instead of
                // setting the transform directly.
                _rb.MovePosition(newPosition);
            }
            else
            {
                transform.position = newPosition;
            }
        }

        private void OnCollisionEnter2D(Collision2D collision)
        {
            if (collision.collider.CompareTag("Player"))
            {
                // While parented, the player's transform is carried along with the platform's
                // movement.
                collision.transform.SetParent(transform);
                Debug.Log("玩家登上了平台");
            }
        }

        private void OnCollisionExit2D(Collision2D collision)
        {
            if (collision.collider.CompareTag("Player"))
            {
                collision.transform.SetParent(null);
                Debug.Log("玩家离开了平台");
            }
        }

        protected override void OnTriggerEnter2D(Collider2D other)
        {
            base.OnTriggerEnter2D(other);

            if (other.CompareTag("Player"))
            {
                Debug.Log("平台触发器检测到玩家");
            }
        }
    }
}
