using System.Linq;
using Mask;
using TMPro;
using Timeline;
using UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

namespace Tests
{
    /// One test a job of the game: what a player does and sees.
    public class JobTests : GameTest
    {
        /// <summary>
        /// A zeroed anchor is put back within one frame, while anchors that were set by hand are
        /// left as they are.
        /// </summary>
        [Fact]
        public void AnchorsAdjusterKeepsItsAnchorsAndOpensCollapsedOnes()
        {
            Load(0);
            var prompt = Find<RectTransform>("PressAnyKey");
            Assert.Equal(new Vector2(0.3f, 0.3f), prompt.anchorMin);
            Assert.Equal(new Vector2(0.7f, 0.7f), prompt.anchorMax);
            var title = Find<RectTransform>("Title");
            title.anchorMin = Vector2.zero;
            Run("frames 1");
            Assert.Equal(new Vector2(0.2f, 0.8f), title.anchorMin);
        }

        [Fact]
        public void PageLayoutLaysTheLevelButtonsInAGrid()
        {
            Load(0);
            Run("key A", "frames 2");
            var panel = Find<Transform>("LevelPanel");
            Assert.Equal(5, panel.childCount);
            var buttons = Enumerable.Range(0, 5).Select(i => (RectTransform)panel.GetChild(i)).ToArray();
            // Five buttons fill rows of three with 0.05 margins and 0.02 gaps. Each is (0.9 - 2 *
            // 0.02) / 3 = 0.2867 wide, so button 0 spans 0.05–0.3367. Button 4, second in row two,
            // starts at 0.3367 + 0.02 = 0.3567. The two rows are (0.9 - 0.02) / 2 = 0.44 high:
            // 0.05–0.49 and 0.51–0.95.
            Assert.Equal(0.05f, buttons[0].anchorMin.x, 4);
            Assert.Equal(0.51f, buttons[0].anchorMin.y, 4);
            Assert.Equal(0.3367f, buttons[0].anchorMax.x, 4);
            Assert.Equal(0.3567f, buttons[4].anchorMin.x, 4);
            Assert.Equal(0.05f, buttons[4].anchorMin.y, 4);
            Assert.Equal(0.49f, buttons[4].anchorMax.y, 4);
        }

        [Fact]
        public void FadeInOutFadesAudioAndVideoInAndOut()
        {
            Load(0);
            // At 0.02 s per frame, as the timeline test shows, the checks fall at 0.5 s, 2.5 s,
            // 3.5 s and 4.1 s after the clicks.
            Run("key A", "frames 1", "click Music", "click Video", "frames 25");
            var music = Find<AudioSource>("Music");
            var video = Find<VideoPlayer>("Video");
            Assert.InRange(music.volume, 0.45f, 0.55f);
            Assert.InRange(video.GetDirectAudioVolume(0), 0.45f, 0.55f);
            Run("frames 100");
            Assert.Equal(1f, music.volume);
            Assert.InRange(video.GetDirectAudioVolume(0), 0.4f, 0.6f);
            Run("frames 50");
            Assert.InRange(music.volume, 0.4f, 0.6f);
            Assert.Equal(0f, video.GetDirectAudioVolume(0));
            Run("frames 30");
            Assert.Equal(0f, music.volume, 3);
        }

        [Fact]
        public void TMPFloatWarpBobsEachVisibleCharacter()
        {
            Load(0);
            var text = Find<TMP_Text>("Title");
            var before = text.canvasRenderer.mesh.vertices.ToArray();
            Run("frames 10");
            var after = text.canvasRenderer.mesh.vertices;
            // Each glyph is a quad of four vertices, so the eight letters of TimeMask give 32.
            Assert.Equal(4 * "TimeMask".Length, after.Length);
            for (int i = 0; i < after.Length; i += 4)
            {
                // Only y changes and x stays put, so the bob is purely vertical.
                Assert.NotEqual(before[i].y, after[i].y);
                Assert.Equal(after[i].y + 10f, after[i + 1].y, 4);
                Assert.Equal(before[i].x, after[i].x);
            }
        }

        [Fact]
        public void WaitForStartShowsTheUIAfterAnyKey()
        {
            Load(0);
            // Transform.Find reaches the inactive panel by its path under Canvas.
            var panel = Find<Transform>("Canvas").Find("LevelPanel").gameObject;
            Assert.False(panel.activeSelf);
            // Return counts as any key. One frame after it, the panel shows and the prompt hides.
            Run("frames 5", "key Return", "frames 1");
            Assert.True(panel.activeSelf);
            Assert.False(Find<Transform>("Canvas").Find("PressAnyKey").gameObject.activeSelf);
        }

        [Fact]
        public void LevelSelectorButtonsLoadTheirLevels()
        {
            Load(0);
            Run("key A", "frames 1");
            // Buttons without a TMP label yield null and are dropped, which leaves the five level
            // buttons.
            var labels = Object.FindObjectsOfType<Button>().Select(b => b.GetComponentInChildren<TMP_Text>()?.text);
            Assert.Equal(new[] { "Level 1", "Level 2", "Level 3", "Level 4", "Level 5" }, labels.Where(l => l != null));
            Run("click Level 3", "frames 1");
            // Level 3 loads build index 3, so the level number is the scene index.
            Assert.Equal(3, SceneManager.GetActiveScene().buildIndex);
        }

        [Fact]
        public void DraggingTheMaskPausesAndBlocksTheClips()
        {
            Load(1);
            // Pressing on the mask at (-2, 3) and moving to (-1, 2) drags it, and the drag pauses
            // the playing timeline.
            Run("key Space", "frames 10", Mouse(-2f, 3f), "down", "frames 1", Mouse(-1f, 2f), "frames 1");
            Assert.False(Timeline.IsPlaying);
            Assert.Equal(new Vector3(-1f, 2f, 0f), Position("Mask"));
            // A clip drag is ignored while the mouse is down. After release, the same 60 moves the
            // clip by 1 s.
            Run("drag BoxClip 60");
            Assert.Equal(0f, Find<TimelineClipUI>("BoxClip").clip.startTime);
            Run("up", "frames 1", "drag BoxClip 60");
            Assert.Equal(1f, Find<TimelineClipUI>("BoxClip").clip.startTime, 4);
        }

        [Fact]
        public void ResizeHandleScalesTheMaskAndTheHandlesFollow()
        {
            Load(1);
            // The LT handle starts at (-3.2, 4.2): centre (-2, 3) offset by 2 / 2 + 0.2. Pulling
            // it 1 outward grows scale from 2 to 3, and the handle moves to 3 / 2 + 0.2 = 1.7 from
            // the centre.
            Drag(-3.2f, 4.2f, -4.2f, 5.2f);
            Assert.Equal(3f, Find<Transform>("Mask").localScale.x, 4);
            Assert.Equal(3f, Find<Transform>("Mask").localScale.y, 4);
            Assert.Equal(-2f - 1.7f, Position("ResizeHandle_LT").x, 4);
            Assert.Equal(3f + 1.7f, Position("ResizeHandle_LT").y, 4);
        }

        [Fact]
        public void MaskFreezesACoveredPlayerAndMasksTheSound()
        {
            Load(1);
            Drag(-2f, 3f, -6f, -2f);
            Run("key Space", "frames 40");
            var player = Find<PlayerObject>("Player");
            var x = player.transform.position.x;
            // The freeze spans about 0.25 s to 5 s, and a frozen player shows the Outline
            // material.
            Assert.InRange(player.freezeTime.x, 0.2f, 0.3f);
            Assert.Equal(5f, player.freezeTime.y);
            Assert.Equal("Outline", player.GetComponent<Renderer>().material.name);
            Run("frames 20");
            Assert.Equal(x, player.transform.position.x);
            // This spot covers the sound, so FreezeCovered reports it masked.
            Drag(-6f, -2f, -6.5f, 3.5f);
            Assert.True(FreezeCovered.IsSoundMasked);
        }

        [Fact]
        public void MaskOverAClipMakesItsObjectsVanishForTheCoveredSpan()
        {
            Load(1);
            // Covering the clip down to y -4.2 at x 0.63 freezes the spike from about 2.353 s to
            // 3.147 s.
            Drag(-2f, 3f, 0.63f, -4.2f);
            var spike = Find<DeadObject>("Spike");
            Assert.True(spike.isCoveredUI);
            Assert.Equal(2.353f, spike.freezeTime.x, 2);
            Assert.Equal(3.147f, spike.freezeTime.y, 2);
            // 125 frames is 2.5 s, inside that span, so the spike is pushed to z -100 with its
            // collider off. At 160 frames (3.2 s) the span is over and the spike is back.
            Run("key Space", "frames 125");
            Assert.Equal(-100f, spike.transform.position.z);
            Assert.False(spike.GetComponent<Collider2D>().enabled);
            Run("frames 35");
            Assert.Equal(0f, spike.transform.position.z);
        }

        [Fact]
        public void BridgeCollapsesAtItsTimeAndResetRestoresIt()
        {
            Load(1);
            // The bridge still holds at 95 frames (1.9 s) and is at y -999 by 105 frames (2.1 s).
            // A reset restores it.
            Run("key Space", "frames 95");
            Assert.Equal(-0.73f, Position("Bridge").y, 4);
            Run("frames 10");
            Assert.Equal(-999f, Position("Bridge").y);
            Run("key Space", "frames 1");
            Assert.Equal(-0.73f, Position("Bridge").y, 4);
            Assert.Equal(1f, AudioListener.volume);
        }

        [Fact]
        public void DraggingManagerSwitchesDraggingOfMaskHandlesAndClips()
        {
            Load(1);
            // Locking blocks both moving and resizing, so the mask keeps (-2, 3) and scale 2.
            Run("click LockMask");
            Drag(-2f, 3f, 0f, 0f);
            Drag(-3.2f, 4.2f, -4.2f, 5.2f);
            Assert.Equal(new Vector3(-2f, 3f, 0f), Position("Mask"));
            Assert.Equal(new Vector3(2f, 2f, 1f), Find<Transform>("Mask").localScale);
            Run("click UnlockMask");
            Drag(-2f, 3f, 0f, 0f);
            Assert.Equal(Vector3.zero, Position("Mask"));
            // Clip dragging is switched off apart from the mask.
            DraggingManager.Instance.SetCanDragClip(false);
            Run("drag BoxClip 60");
            Assert.Equal(0f, Find<TimelineClipUI>("BoxClip").clip.startTime);
        }

        [Fact]
        public void SpacePlaysThenResetsAndTheHintShowsAfterThreeResets()
        {
            Load(1);
            // Ten frames advance 0.2 s, so each frame steps 0.02 s.
            Run("key Space", "frames 10");
            Assert.True(Timeline.IsPlaying);
            Assert.Equal(0.2f, Timeline.CurrentTime, 4);
            // Space alternates between play and reset. A reset returns the time to 0 and the
            // player to (-7, -2).
            Run("key Space", "frames 1");
            Assert.False(Timeline.IsPlaying);
            Assert.Equal(0f, Timeline.CurrentTime);
            Assert.Equal(new Vector3(-7f, -2f, 0f), Position("Player"));
            // Play, reset, play leaves two resets so far, and the hint is still hidden.
            Run("key Space", "frames 1", "key Space", "frames 1", "key Space", "frames 1");
            Assert.False(Timeline.hint.activeSelf);
            // The third reset shows the hint and hides originalText, checked two frames on.
            Run("key Space", "frames 1", "frames 1");
            Assert.True(Timeline.hint.activeSelf);
            Assert.False(Timeline.originalText.activeSelf);
        }

        [Fact]
        public void TimelineSliderSetsTheTimeAndFollowsIt()
        {
            Load(1);
            // Sliding pauses the timeline, and a slide to 4.5 lands at time 4.
            Run("key Space", "frames 10", "slide Timeline 4.5");
            Assert.False(Timeline.IsPlaying);
            Assert.Equal(4f, Timeline.CurrentTime);
            Run("frames 1");
            Assert.Equal(4f, Find<Slider>("Timeline").value);
            // Space now resets, and the slider follows the time to 0 whatever value was set on it.
            Find<Slider>("Timeline").value = 2f;
            Run("key Space", "frames 2");
            Assert.Equal(0f, Find<Slider>("Timeline").value);
        }

        [Fact]
        public void DraggingAClipShiftsItsTimesObjectsAndPlace()
        {
            Load(1);
            // A 60 drag shifts the clip by 1 s: the 4 s clip spans 1–5, its object starts at 1,
            // and its left anchor sits at 0.23.
            Run("drag BoxClip 60");
            var clip = Find<TimelineClipUI>("BoxClip");
            Assert.Equal(1f, clip.clip.startTime, 4);
            Assert.Equal(5f, clip.clip.endTime, 4);
            Assert.Equal(1f, Find<TimelinePlayableObject>("Box").startTime, 4);
            Assert.Equal(0.23f, clip.GetComponent<RectTransform>().anchorMin.x, 4);
        }

        [Fact]
        public void PlayableObjectFallsLandsMovesAndFallsOffTheGround()
        {
            Load(1);
            // At 0.5 s the box is still falling at x 5.5. By 1.5 s it has landed at x 4.5, and by
            // 2.2 s it has fallen off to y -10.
            Run("key Space", "frames 25");
            Assert.InRange(Position("Box").y, 1f, 2.5f);
            Assert.Equal(5.5f, Position("Box").x, 2);
            Run("frames 50");
            Assert.Equal(4.5f, Position("Box").x, 3);
            Assert.Equal(0f, Position("Box").y);
            Run("frames 35");
            Assert.Equal(-10f, Position("Box").y);
        }

        [Fact]
        public void PlayerRunsJumpsAndLands()
        {
            Load(1);
            // The player runs 2 units a second from x -7, reaching -6 at 0.5 s and -2.6 at 2.2 s,
            // with a jump in between.
            Run("key Space", "frames 25");
            Assert.Equal(-6f, Position("Player").x, 3);
            Assert.Equal(-2f, Position("Player").y);
            Run("frames 50");
            Assert.True(Position("Player").y > -0.5f);
            Run("frames 35");
            Assert.Equal(-2.6f, Position("Player").x, 3);
            Assert.Equal(-2f, Position("Player").y);
            // Moving the ground away leaves nothing under the player.
            Find<Transform>("Ground").position = new Vector3(0f, -20f, 0f);
            Run("frames 5");
            Assert.True(Position("Player").y < -2f);
        }

        [Fact]
        public void TouchingTheDeadObjectPausesAndPlaysItsSound()
        {
            Load(1);
            // Without the mask the player meets the spike between 2.4 s and 2.5 s, which pauses
            // the timeline and plays the spike's sound.
            Run("key Space", "frames 140");
            Assert.False(Timeline.IsPlaying);
            Assert.InRange(Timeline.CurrentTime, 2.4f, 2.5f);
            Assert.True(Find<AudioSource>("Spike").isPlaying);
        }

        [Fact]
        public void PlatformMovesAndCarriesThePlayerUntilTheyPart()
        {
            Load(1);
            Drag(-2f, 3f, 0.63f, -4.2f);
            Run("key Space", "frames 175");
            var platform = Find<Transform>("Platform");
            // The height follows -1.2 + 0.9 * sin(1.5 * t). The player rides as its child until
            // they part 40 frames later.
            Assert.Equal(-1.2f + 0.9f * Mathf.Sin(Timeline.CurrentTime * 1.5f), platform.position.y, 4);
            Assert.Same(platform, Find<Transform>("Player").parent);
            Run("frames 40");
            Assert.Null(Find<Transform>("Player").parent);
        }

        [Fact]
        public void ReachingTheFlagLoadsTheNextLevel()
        {
            Load(1);
            Drag(-2f, 3f, 0.63f, -4.2f);
            // 240 frames (4.8 s) bring the player to the flag, and level 1 leads to build index 2.
            Run("key Space", "frames 240");
            Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
        }
    }
}
