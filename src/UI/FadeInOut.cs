/*
 * Fades the volume of an attached VideoPlayer or AudioSource in after playback starts, and out
 * before a non-looping clip ends. Play resets the volume to zero, then either prepares the video,
 * whose prepareCompleted callback starts playback, or plays the audio directly. Both paths start
 * FadeIn and, when needed, a watcher coroutine that calls TriggerFadeOut near the end. SetVolume
 * and GetVolume go to the video's direct audio track 0 when the video outputs directly, and
 * otherwise to the AudioSource.
 */
using UnityEngine;
using UnityEngine.Video;
using System.Collections;

namespace UI
{
    public class FadeInOut : MonoBehaviour
    {
        private AudioSource _audioSource;
        private VideoPlayer _videoPlayer;
        /// <summary>
        /// Set by TriggerFadeOut so that the fade-out runs once per Play; Play clears it.
        /// </summary>
        private bool _isFadingOut = false;

        public float fadeInTime = 1.0f;
        public float fadeOutTime = 1.0f;

        private bool HasAudio => _audioSource != null;
        private bool HasVideo => _videoPlayer != null;

        void Awake()
        {
            _audioSource = GetComponent<AudioSource>();
            _videoPlayer = GetComponent<VideoPlayer>();

            // 如果没有 AudioSource，则使用 VideoPlayer 输出的目标 AudioSource
            if (!HasAudio && _videoPlayer.audioOutputMode == VideoAudioOutputMode.AudioSource)
            {
                // Falls back to the AudioSource that the video routes track 0 into, so volume
                // changes still reach the sound.
                _audioSource = _videoPlayer.GetTargetAudioSource(0);
            }

            // Starts silent so nothing is heard before the fade-in.
            SetVolume(0f);

            if (HasVideo)
            {
                _videoPlayer.prepareCompleted += OnPrepared;
            }
        }

        void OnDestroy()
        {
            if (HasVideo)
            {
                _videoPlayer.prepareCompleted -= OnPrepared;
            }
        }

        public void Play()
        {
            // 重置并开始准备播放
            _isFadingOut = false;
            SetVolume(0f);

            if (HasVideo)
            {
                // Playback waits for OnPrepared, since Prepare completes asynchronously.
                _videoPlayer.Prepare();
            }
            else if (HasAudio)
            {
                _audioSource.Play();
                StartCoroutine(FadeIn());
                // 如果不是循环播放，且有 fadeOutTime，则监听结束进行 FadeOut (Audio)
                if (!_audioSource.loop && fadeOutTime > 0)
                {
                    StartCoroutine(WatchAudioFadeOut());
                }
            }
        }

        // Video 准备好时调用
        private void OnPrepared(VideoPlayer videoPlayer)
        {
            videoPlayer.Play();
            StartCoroutine(FadeIn());
            
            // 如果 Video 不是循环播放，且有 fadeOutTime，则监听结束进行 FadeOut (Video)
            if (!videoPlayer.isLooping && fadeOutTime > 0)
            {
                StartCoroutine(WatchVideoFadeOut());
            }
        }

        private IEnumerator FadeIn()
        {
            float currentTime = 0f;
            // Volume rises linearly: with fadeInTime 2 and 0.5 s elapsed, it is 0.25. The final
            // SetVolume(1) covers the last frame's overshoot, and with fadeInTime 0 the loop is
            // skipped and volume jumps to 1.
            while (currentTime < fadeInTime)
            {
                currentTime += Time.deltaTime;
                SetVolume(currentTime / fadeInTime);
                yield return null;
            }
            SetVolume(1f);
        }

        private IEnumerator WatchVideoFadeOut()
        {
            // 等待视频时长可用
            while (_videoPlayer.length <= 0.1f) yield return null;

            // With a 10 s video and fadeOutTime 1, fading begins once playback time reaches 9 s.
            double fadeOutStart = _videoPlayer.length - fadeOutTime;
            while (_videoPlayer.time < fadeOutStart)
            {
                yield return null;
            }
            TriggerFadeOut();
        }

        private IEnumerator WatchAudioFadeOut()
        {
            // Clips of 0.1 s or less get no fade-out.
            if (_audioSource.clip.length <= 0.1f) yield break;

            float fadeOutStart = _audioSource.clip.length - fadeOutTime;
            while (_audioSource.time < fadeOutStart)
            {
                yield return null;
            }
            TriggerFadeOut();
        }

        private void TriggerFadeOut()
        {
            // Play can start several watchers; only the first to reach the end starts a fade.
            if (_isFadingOut) return;
            _isFadingOut = true;
            StartCoroutine(FadeOut());
        }

        private IEnumerator FadeOut()
        {
            // Fades from the current volume, so a fade-out that begins during a fade-in does not
            // jump up to full first.
            float startVolume = GetVolume();
            float currentTime = 0f;
            while (currentTime < fadeOutTime)
            {
                currentTime += Time.deltaTime;
                SetVolume(Mathf.Lerp(startVolume, 0f, currentTime / fadeOutTime));
                yield return null;
            }
            SetVolume(0f);
        }

        private void SetVolume(float v)
        {
            // Direct output bypasses any AudioSource, so volume is set on audio track 0 of the
            // player.
            if (HasVideo && _videoPlayer.audioOutputMode == VideoAudioOutputMode.Direct)
            {
                _videoPlayer.SetDirectAudioVolume(0, v);
                return;
            }

            if (HasAudio)
            {
                _audioSource.volume = v;
            }
        }

        private float GetVolume()
        {
            if (HasVideo && _videoPlayer.audioOutputMode == VideoAudioOutputMode.Direct)
            {
                return _videoPlayer.GetDirectAudioVolume(0);
            }

            if (!HasAudio) return 0f;
            return _audioSource.volume;
        }
    }

}
