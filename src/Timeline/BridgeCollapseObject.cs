/*
 * Collapses a bridge by moving it to collapsedWorldY once timeline time reaches collapseTime. The
 * collapse is held off while FreezeCovered reports the sound as masked. The bridge returns to its
 * start position when time drops back to about zero or on reset. The global AudioListener.volume
 * also follows the mask flag, changing only when the flag flips, so masking mutes all audio.
 */
using Mask;
using UnityEngine;

namespace Timeline
{
    public class BridgeCollapseObject : TimelinePlayableObject
    {
        [Header("Collapse Settings")]
        public float collapseTime = 2f;

        [Header("Move Away Settings")]
        public float collapsedWorldY = -999f;

        [Header("Sound Control")]
        [Range(0f, 1f)] public float mutedVolume;
        [Range(0f, 1f)] public float normalVolume = 1.0f;

        private Vector3 _originalPos;
        private bool _collapsed;
        private bool _lastSoundMasked;

        void Awake()
        {
            _originalPos = transform.position;
            _lastSoundMasked = FreezeCovered.IsSoundMasked;
        }

        protected override void Update()
        {
            var t = TimelineManager.Instance.CurrentTime;
            var masked = FreezeCovered.IsSoundMasked;

            if (masked != _lastSoundMasked)
            {
                ApplySoundMask(masked);
                _lastSoundMasked = masked;
            }
            
            // A time at or below 0.0001 counts as a rewind to the start, which undoes a collapse
            // and skips the collapse check.
            if (t <= 0.0001f)
            {
                if (_collapsed)
                {
                    _collapsed = false;
                    transform.position = _originalPos;
                }
                return;
            }

            // Once collapsed, the bridge stays down until a rewind or OnReset.
            if (_collapsed) return;

            if (!masked && t >= collapseTime)
            {
                Collapse();
            }
        }

        private void ApplySoundMask(bool masked)
        {
            AudioListener.volume = masked ? mutedVolume : normalVolume;
            Debug.Log(masked ? "[AUDIO] Muted by mask" : "[AUDIO] Unmuted");
        }

        private void Collapse()
        {
            _collapsed = true;
            transform.position = new Vector3(_originalPos.x, collapsedWorldY, _originalPos.z);
            Debug.Log($"[Bridge] Collapsed | t={TimelineManager.Instance.CurrentTime}");
        }

        public override void OnReset()
        {
            _collapsed = false;
            transform.position = _originalPos;
            // Volume is applied even without a flip, so after a reset it matches the flag.
            ApplySoundMask(FreezeCovered.IsSoundMasked);
            _lastSoundMasked = FreezeCovered.IsSoundMasked;
        }
    }
}
