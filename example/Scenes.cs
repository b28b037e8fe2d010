/*
 * Engine.scenes receives one builder method per scene number. Each builder creates GameObjects and
 * sets the game components' public fields directly. Body makes a world object sized by its scale,
 * and Ui makes a child rect stretched between anchor fractions of its parent. Sound attaches a
 * clip of a given length, and Clip makes a timeline row bound to game objects. The two materials
 * are created once and shared by every scene built.
 */
using System.Collections.Generic;
using Manager;
using Mask;
using TMPro;
using Timeline;
using UI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace Example
{
    /// The build settings and their scenes, built in code as their scene files would hold them. No art: blank materials.
    public static class Scenes
    {
        private static readonly Material Blank = new() { name = "Blank" }, Outline = new() { name = "Outline" };

        /// Scene 0 is the menu; scenes 1..5 are the levels (the same level each).
        public static void Register()
        {
            // Clearing first keeps a second call from appending duplicates. The list order sets
            // the scene numbers, so Menu must be added first.
            Engine.scenes.Clear();
            Engine.scenes.Add(Menu);
            for (int i = 1; i <= 5; i++)
            {
                Engine.scenes.Add(Level);
            }
        }

        private static void Menu()
        {
            var canvas = new GameObject("Canvas").AddComponent<RectTransform>();
            canvas.sizeDelta = new Vector2(Screen.width, Screen.height);

            // Anchors are given as xMin, yMin, xMax, yMax fractions of the parent: the title spans
            // 20% to 80% of the canvas width and 80% to 95% of its height.
            var title = Ui("Title", canvas, 0.2f, 0.8f, 0.8f, 0.95f).gameObject;
            title.AddComponent<CanvasRenderer>();
            title.AddComponent<TextMeshProUGUI>().text = "Time Mask";
            title.AddComponent<TMPFloatWarp>();
            title.AddComponent<AnchorsAdjuster>();

            // Equal min and max anchors, with the zero size Ui sets, make this a zero-sized rect
            // at the canvas centre.
            var prompt = Ui("PressAnyKey", canvas, 0.5f, 0.5f, 0.5f, 0.5f).gameObject;
            prompt.AddComponent<TextMeshProUGUI>().text = "Press any key";
            prompt.AddComponent<AnchorsAdjuster>();

            var panel = Ui("LevelPanel", canvas, 0.1f, 0.1f, 0.9f, 0.6f).gameObject;
            panel.AddComponent<PageLayout>().type = PageLayout.Type.Grid;
            var prefabs = new GameObject("Prefabs");
            // The template button sits under an inactive parent, so it is not active in the
            // hierarchy and never matches FindObjectsOfType or the click command.
            prefabs.SetActive(false);
            var levelButton = Ui("LevelButton", prefabs.transform, 0f, 0f, 1f, 1f).gameObject.AddComponent<Button>();
            Ui("Label", levelButton.transform, 0f, 0f, 1f, 1f).gameObject.AddComponent<TextMeshProUGUI>();
            panel.AddComponent<LevelSelector>().levelButtonPrefab = levelButton;

            var music = Ui("Music", canvas, 0.1f, 0.65f, 0.3f, 0.75f).gameObject;
            Sound(music, "Theme", 4f);
            // The FadeInOut is created while the listener argument is evaluated, so clicking the
            // Music button calls Play on that same component.
            music.AddComponent<Button>().onClick.AddListener(music.AddComponent<FadeInOut>().Play);

            var video = Ui("Video", canvas, 0.7f, 0.65f, 0.9f, 0.75f).gameObject;
            video.AddComponent<VideoPlayer>().clip = new VideoClip { name = "Intro", length = 3.0 };
            video.AddComponent<Button>().onClick.AddListener(video.AddComponent<FadeInOut>().Play);

            prompt.AddComponent<WaitForStart>().underlyingUI = new List<GameObject> { panel, music, video };
        }

        private static void Level()
        {
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.transform.position = new Vector3(0f, 0f, -10f);
            camera.AddComponent<Camera>();
            camera.AddComponent<AudioListener>();

            var manager = new GameObject("TimelineManager").AddComponent<TimelineManager>();
            manager.hint = new GameObject("Hint");
            manager.hint.AddComponent<TextMeshProUGUI>().text = "Mask the sound to hold the bridge";
            manager.originalText = new GameObject("OriginalText");
            manager.originalText.AddComponent<TextMeshProUGUI>().text = "Space: play, Space again: reset";
            var dragging = new GameObject("DraggingManager").AddComponent<DraggingManager>();

            // Body takes centre, width, height, trigger flag and tag. The ground spans y -3.45 to
            // -2.45, and the player below, spanning -2.5 to -1.5, starts overlapping it by 0.05.
            Body("Ground", 0f, -2.95f, 16f, 1f, true, "Ground");
            Body("Ledge", 6f, -0.73f, 2f, 0.5f, true, "Ground");
            Body("Ledge2", 2f, -0.73f, 2f, 0.5f, true, "Ground");
            // The ledges span x 1 to 3 and 5 to 7, and the 1.9-wide bridge at 4 spans 3.05 to
            // 4.95, leaving a 0.05 gap on each side.
            Body("Bridge", 4f, -0.73f, 1.9f, 0.5f, true, "Ground").AddComponent<BridgeCollapseObject>().collapseTime = 2f;
            Body("Sound", -6.5f, 3.5f, 0.5f, 0.5f, true, "sound");

            var player = Body("Player", -7f, -2f, 1f, 1f, false, "Player");
            Sound(player, "Fall", 1f);
            var playerObject = player.AddComponent<PlayerObject>();
            playerObject.moveSpeed = 2f;
            playerObject.jumpSpeed = 6f;
            playerObject.jumpStartTime = 0.905f;
            playerObject.outlineMaterial = Outline;

            var box = Body("Box", 6f, 3f, 1f, 1f, false, "Object");
            Sound(box, "Fall", 1f);
            var boxObject = box.AddComponent<TimelinePlayableObject>();
            boxObject.moveSpeed = -1f;
            boxObject.outlineMaterial = Outline;

            var spike = Body("Spike", -1.5f, -2.2f, 0.2f, 0.5f, true);
            Sound(spike, "Hit", 1f);
            var deadObject = spike.AddComponent<DeadObject>();
            deadObject.useGravity = false;
            deadObject.outlineMaterial = Outline;

            var platform = Body("Platform", 0.2f, -1.2f, 1f, 0.3f, false);
            platform.AddComponent<Rigidbody2D>();
            var platformObject = platform.AddComponent<VerticalPingPongPlatform>();
            platformObject.moveSpeed = 1.5f;
            platformObject.moveRange = 0.9f;
            platformObject.outlineMaterial = Outline;

            Body("Flag", 2.9f, -2f, 0.5f, 1f, true).AddComponent<Flag>();

            var mask = Body("Mask", -2f, 3f, 2f, 2f, true);
            // Puts the mask on the Mask layer, so a layer mask can select it apart from objects on
            // Default.
            mask.layer = LayerMask.NameToLayer("Mask");
            mask.AddComponent<Draggable>();
            mask.AddComponent<FreezeCovered>();
            var handles = new GameObject("ResizeHandles").AddComponent<ResizeHandlesRoot>();
            handles.target = mask.transform;
            handles.handleScale = 0.3f;
            handles.handleOffset = 0.2f;
            foreach (var corner in new[] { "LT", "RT", "LB", "RB" })
            {
                // Each handle starts at the origin with unit size and is parented without keeping
                // world values, so under the root its local position stays zero and its scale one.
                var handle = Body("ResizeHandle_" + corner, 0f, 0f, 1f, 1f, true);
                handle.transform.SetParent(handles.transform, false);
                handle.AddComponent<ResizeHandle>();
            }

            // A world-space canvas below the play field: 14 x 1.6 world units.
            var canvas = new GameObject("TimelineCanvas").AddComponent<RectTransform>();
            canvas.position = new Vector3(0f, -4.2f, 0f);
            canvas.sizeDelta = new Vector2(1400f, 160f);
            canvas.localScale = new Vector3(0.01f, 0.01f, 1f);
            // The slider and both clip rows span the same 5% to 95% of the canvas width, so they
            // share one horizontal range.
            var slider = Ui("Timeline", canvas, 0.05f, 0.7f, 0.95f, 1f).gameObject;
            slider.AddComponent<Slider>();
            slider.AddComponent<TimelineSlider>();
            Clip("BoxClip", canvas, 0.4f, 0.65f, false, 4f, boxObject);
            Clip("EnvClip", canvas, 0f, 0.3f, true, 4f, deadObject);
            // Lock and Unlock share the left 4% strip, Lock on the upper half and Unlock on the
            // lower, turning mask dragging off and on.
            Ui("LockMask", canvas, 0f, 0.5f, 0.04f, 1f).gameObject.AddComponent<Button>().onClick.AddListener(() => dragging.SetCanDragMask(false));
            Ui("UnlockMask", canvas, 0f, 0f, 0.04f, 0.5f).gameObject.AddComponent<Button>().onClick.AddListener(() => dragging.SetCanDragMask(true));
        }

        private static GameObject Body(string name, float x, float y, float width, float height, bool trigger, string tag = "Untagged")
        {
            // Width and height go into the scale, not a collider size, so the sprite and the box
            // collider both take their size from the scale.
            var body = new GameObject(name) { tag = tag };
            body.transform.position = new Vector3(x, y, 0f);
            body.transform.localScale = new Vector3(width, height, 1f);
            body.AddComponent<BoxCollider2D>().isTrigger = trigger;
            body.AddComponent<SpriteRenderer>().material = Blank;
            return body;
        }

        private static RectTransform Ui(string name, Transform parent, float xMin, float yMin, float xMax, float yMax)
        {
            var rect = new GameObject(name).AddComponent<RectTransform>();
            // Parenting without keeping world values, then a zero sizeDelta, makes the rect fill
            // exactly its anchor box within the parent.
            rect.SetParent(parent, false);
            rect.anchorMin = new Vector2(xMin, yMin);
            rect.anchorMax = new Vector2(xMax, yMax);
            rect.sizeDelta = Vector2.zero;
            return rect;
        }

        private static void Sound(GameObject owner, string clip, float seconds) =>
            owner.AddComponent<AudioSource>().clip = AudioClip.Create(clip, (int)(seconds * 44100), 1, 44100, false);

        private static void Clip(string name, Transform canvas, float yMin, float yMax, bool environment, float endTime, params TimelineObject[] objects)
        {
            var ui = Ui(name, canvas, 0.05f, yMin, 0.95f, yMax).gameObject;
            ui.AddComponent<AnchorsAdjuster>();
            var clipUI = ui.AddComponent<TimelineClipUI>();
            clipUI.isEnvironmentClip = environment;
            clipUI.clip = new TimelineClip { endTime = endTime, timelineObjects = new List<TimelineObject>(objects) };
        }
    }
}
