using System.Globalization;
using System.Linq;
using Example;
using Timeline;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// Loads the example's own scenes and plays them through its typed commands, as a player would.
    public abstract class GameTest
    {
        protected GameTest()
        {
            Scenes.Register();
            Input.mouseHeld = false;
        }

        protected static void Load(int scene)
        {
            Engine.LoadScene(scene);
            Engine.Step();
        }

        protected static void Run(params string[] lines)
        {
            foreach (var line in lines)
            {
                Commands.Run(line);
            }
        }

        /// Presses the mouse at one world point, moves it to another and lets go.
        protected static void Drag(float fromX, float fromY, float toX, float toY) =>
            Run(Mouse(fromX, fromY), "down", "frames 1", Mouse(toX, toY), "frames 1", "up", "frames 1");

        /// The main camera shows 100 screen pixels a world unit, centred on 800,500.
        protected static string Mouse(float x, float y) =>
            string.Create(CultureInfo.InvariantCulture, $"mouse {800 + x * 100} {500 + y * 100}");

        protected static T Find<T>(string name) where T : Component =>
            Object.FindObjectsOfType<T>().First(c => c.name == name);

        protected static Vector3 Position(string name) => Find<Transform>(name).position;

        protected static TimelineManager Timeline => TimelineManager.Instance;
    }
}
