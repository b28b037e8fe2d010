using System;
using System.IO;
using Mask;
using Timeline;
using UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
using Xunit;

namespace Tests
{
    /// The rules and branches the jobs rest on, by namespace.
    public class RuleTests : GameTest
    {
        [Fact]
        public void PageLayoutStacksVerticallyAndRowsHorizontally()
        {
            Load(0);
            Run("key A", "frames 1");
            var panel = Find<PageLayout>("LevelPanel");
            // In the vertical stack the second button is one row down, 0.602 to 0.766, which is
            // 0.164 high.
            panel.type = PageLayout.Type.Vertical;
            Run("frames 1");
            var second = (RectTransform)panel.transform.GetChild(1);
            Assert.Equal(0.418f, second.anchorMin.x, 4);
            Assert.Equal(0.602f, second.anchorMin.y, 4);
            Assert.Equal(0.766f, second.anchorMax.y, 4);
            // In the horizontal row it is the second column, 0.234 to 0.398, the same 0.164 wide.
            panel.type = PageLayout.Type.Horizontal;
            Run("frames 1");
            Assert.Equal(0.234f, second.anchorMin.x, 4);
            Assert.Equal(0.398f, second.anchorMax.x, 4);
            Assert.Equal(0.582f, second.anchorMax.y, 4);
        }

        [Fact]
        public void FadeInOutKeepsALoopingClipAndFadesAVideosTargetAudioSource()
        {
            Load(0);
            var canvas = Find<Transform>("Canvas");
            // A looping clip still fades. In AudioSource mode the video's volume is faded on its
            // target source, which starts at 0.
            canvas.Find("Music").GetComponent<AudioSource>().loop = true;
            var video = canvas.Find("Video").GetComponent<VideoPlayer>();
            video.audioOutputMode = VideoAudioOutputMode.AudioSource;
            var speaker = new GameObject("Speaker").AddComponent<AudioSource>();
            video.SetTargetAudioSource(0, speaker);
            Run("key A", "frames 1");
            Assert.Equal(0f, speaker.volume);
            Run("click Music", "click Video", "frames 25");
            Assert.InRange(speaker.volume, 0.45f, 0.55f);
            Run("frames 150");
            Assert.Equal(1f, Find<AudioSource>("Music").volume);
        }

        [Fact]
        public void ResizeHandlesScaleByTheirCornerWithinMinAndMax()
        {
            Load(1);
            var mask = Find<Transform>("Mask");
            // Each handle sits scale / 2 + 0.2 from the centre on its corner's side. With scale 2,
            // RT starts at (-0.8, 4.2). Pulling a handle 0.5 outward adds 0.5 to the scale.
            foreach (var (corner, x, y) in new[] { ("RT", 1f, 1f), ("LB", -1f, -1f), ("RB", 1f, -1f) })
            {
                var handle = Position("ResizeHandle_" + corner);
                var scale = mask.localScale.x;
                Assert.Equal(-2f + x * (scale / 2f + 0.2f), handle.x, 4);
                Assert.Equal(3f + y * (scale / 2f + 0.2f), handle.y, 4);
                Drag(handle.x, handle.y, handle.x + x * 0.5f, handle.y + y * 0.5f);
                Assert.Equal(scale + 0.5f, mask.localScale.x, 4);
                Assert.Equal(scale + 0.5f, mask.localScale.y, 4);
            }
            // Scale is clamped to 0.3–5 however far a handle is pulled.
            var rb = Position("ResizeHandle_RB");
            Drag(rb.x, rb.y, rb.x + 10f, rb.y - 10f);
            Assert.Equal(5f, mask.localScale.x);
            rb = Position("ResizeHandle_RB");
            Drag(rb.x, rb.y, rb.x - 10f, rb.y + 10f);
            Assert.Equal(0.3f, mask.localScale.y);

            // stdout is captured to read the log and restored in finally, so a failing check
            // leaves Console as it was.
            var stdout = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            try
            {
                // A handle name with no known corner is reported as invalid.
                var handleX = new GameObject("ResizeHandle_X");
                handleX.transform.SetParent(Find<Transform>("ResizeHandles"));
                handleX.AddComponent<ResizeHandle>();
            }
            finally
            {
                Console.SetOut(stdout);
            }
            Assert.Contains("Invalid handle name: ResizeHandle_X", log.ToString());
        }

        [Fact]
        public void MaskFreezesNothingWhenPausedOrShortOfAClipsHeight()
        {
            Load(1);
            // Covering the player while the timeline is paused freezes nothing.
            Drag(-2f, 3f, -7f, -2f);
            Run("frames 5");
            Assert.Equal(Vector2.zero, Find<PlayerObject>("Player").freezeTime);
            // Reaching only y -3, short of the clip's -4.2, leaves the spike uncovered.
            Drag(-7f, -2f, 0.63f, -3f);
            var spike = Find<DeadObject>("Spike");
            Assert.False(spike.isCoveredUI);
            Assert.Equal(Vector2.zero, spike.freezeTime);
        }

        [Fact]
        public void ClipsStayInsideTheTimelineAndAnEnvironmentClipLeavesItsObjects()
        {
            Load(1);
            var clip = Find<TimelineClipUI>("BoxClip").clip;
            // Clips stay inside 0–5. A -60 drag keeps 0–4, and a 600 drag stops at 1–5.
            Run("drag BoxClip -60");
            Assert.Equal((0f, 4f), (clip.startTime, clip.endTime));
            Run("drag BoxClip 600");
            Assert.Equal(1f, clip.startTime, 4);
            Assert.Equal(5f, clip.endTime);
            // Moving an environment clip leaves its objects' 0–5 span unchanged.
            Run("drag EnvClip 60");
            Assert.Equal(1f, Find<TimelineClipUI>("EnvClip").clip.startTime, 4);
            var spike = Find<DeadObject>("Spike");
            Assert.Equal((0f, 5f), (spike.startTime, spike.endTime));
        }

        [Fact]
        public void FrozenObjectsResumeWithTheFreezeCutOutOrStopWhenItPassesTheirEnd()
        {
            Load(1);
            var box = Find<TimelinePlayableObject>("Box");
            Run("key Space", "frames 1");
            // A freeze from 0.5 s to 1.5 s cuts a second out, so the box shows 5.5 at 1 s and 5 at
            // 2 s.
            box.freezeTime = new Vector2(0.5f, 1.5f);
            Run("frames 49");
            Assert.Equal(5.5f, box.transform.position.x, 1);
            Run("frames 50");
            Assert.Equal(5f, box.transform.position.x, 1);

            Run("key Space", "frames 1", "key Space", "frames 1");
            // A freeze running past the clip's 4 s end stops the box at about 4.5 for good.
            box.freezeTime = new Vector2(1.5f, 4.5f);
            Run("frames 74");
            var x = box.transform.position.x;
            Run("frames 40");
            Assert.Equal(x, box.transform.position.x);
            Assert.Equal(4.5f, x, 1);

            // Before its shifted 1 s start, the box sits at (6, 3).
            Run("key Space", "frames 1", "drag BoxClip 60", "slide Timeline 0.5", "frames 1");
            Assert.Equal(new Vector3(6f, 3f, 0f), box.transform.position);
        }

        [Fact]
        public void BridgeHoldsAndMutesWhileTheSoundIsMasked()
        {
            Load(1);
            // Masking the sound mutes the listener and keeps the bridge up past its collapse time.
            // Uncovering brings the volume back to 1.
            Drag(-2f, 3f, -6.5f, 3.5f);
            Assert.Equal(0f, AudioListener.volume);
            Run("key Space", "frames 110");
            Assert.Equal(-0.73f, Position("Bridge").y, 4);
            Drag(-6.5f, 3.5f, -2f, 3f);
            Assert.Equal(1f, AudioListener.volume);
        }

        [Fact]
        public void FlagDoesNothingWhilePausedAndTheLastLevelLeadsToTheMenu()
        {
            Load(1);
            // Paused by the slider, the flag is ignored even when it is under the player.
            Run("key Space", "frames 10", "slide Timeline 1");
            Find<Transform>("Flag").position = Position("Player");
            Run("frames 2");
            Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);

            // Level 5, the last, leads back to the menu at build index 0.
            Load(5);
            Drag(-2f, 3f, 0.63f, -4.2f);
            Run("key Space", "frames 240");
            Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        }
    }
}
