/*
 * Pauses the shared timeline whenever a Player-tagged collider overlaps this object's trigger, and
 * plays this object's AudioSource when that contact begins; the base class's ground handling
 * always runs first.
 */
using UnityEngine;

namespace Timeline
{
    public class DeadObject : TimelinePlayableObject
    {
        private AudioSource _deadAudioSource;
        
        private void Start()
        {
            _deadAudioSource = GetComponent<AudioSource>();
        }
        
        protected override void OnTriggerEnter2D(Collider2D other)
        {
            base.OnTriggerEnter2D(other);
            if (other.CompareTag("Player"))
            {
                TimelineManager.Instance.Pause();
                _deadAudioSource.Play();
            }
        }

        /// <summary>
        /// Pausing on every frame of contact, not only on entry, keeps the timeline stopped for as
        /// long as the player stays inside the trigger.
        /// </summary>
        protected override void OnTriggerStay2D(Collider2D other)
        {
            base.OnTriggerStay2D(other);
            if (other.CompareTag("Player"))
            {
                TimelineManager.Instance.Pause();
            }
        }
    }
}
