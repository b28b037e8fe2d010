/*
 * Turns one typed line into simulated player input or a printed report on the scene. Run splits
 * off the command word. Commands that take a name and a number read the number after the
 * argument's last space, so names may contain spaces. Lookups see only active objects, and the
 * first match wins. Any exception is caught and printed, so one bad line doesn't stop the input
 * loop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    /// The typed commands, one a line, that stand for the player's keys and mouse.
    public static class Commands
    {
        public static void Run(string line)
        {
            var words = line.Trim().Split(' ', 2);
            var arg = words.Length > 1 ? words[1].Trim() : "";
            // For "drag Main Camera 1.5", arg is "Main Camera 1.5" and last is 11. That makes name
            // "Main Camera" and arg[last..] " 1.5", whose leading space float.Parse accepts. With
            // no space, last is -1 and arg[last..] throws, so "mouse 5" ends in the catch message.
            var last = arg.LastIndexOf(' ');
            var name = last < 0 ? arg : arg[..last];
            try
            {
                switch (words[0])
                {
                    case "":
                        break;
                    case "frames":
                        // A count of zero or less steps nothing, and a non-integer count throws
                        // into the catch.
                        for (int i = int.Parse(arg); i > 0; i--)
                        {
                            Engine.Step();
                        }
                        break;
                    case "key":
                        Input.PressKey(Enum.Parse<KeyCode>(arg));
                        break;
                    case "mouse":
                        Input.mousePosition = new Vector3(Number(name), Number(arg[last..]));
                        break;
                    case "down":
                    case "up":
                        Input.mouseHeld = words[0] == "down";
                        break;
                    case "click":
                        // Matches the object's name or the text of the first TMP_Text under it, so
                        // a button can be clicked by its label. The listeners run directly, with
                        // no pointer event.
                        var button = UnityEngine.Object.FindObjectsOfType<Button>()
                            .FirstOrDefault(b => b.name == arg || b.GetComponentInChildren<TMP_Text>()?.text == arg);
                        (button ?? throw new ArgumentException($"No active button {arg}")).onClick.Invoke();
                        break;
                    case "drag":
                        foreach (var handler in Find(name).GetComponents<IDragHandler>())
                        {
                            handler.OnDrag(new PointerEventData { delta = new Vector2(Number(arg[last..]), 0f) });
                        }
                        break;
                    case "slide":
                        var slider = Find(name).GetComponent<Slider>();
                        // The value is set before the EndDrag callbacks run, so they read the new
                        // value. An object without an EventTrigger makes the next lookup fail into
                        // the catch.
                        slider.value = Number(arg[last..]);
                        foreach (var entry in slider.GetComponent<EventTrigger>().triggers.Where(e => e.eventID == EventTriggerType.EndDrag))
                        {
                            entry.callback.Invoke(new PointerEventData());
                        }
                        break;
                    case "show":
                        Show(arg);
                        break;
                    default:
                        Console.WriteLine($"Unknown command: {line}");
                        break;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine($"Can't run '{line}': {e.Message}");
            }
        }

        /// <summary>
        /// Invariant culture, so "1.5" parses the same under any system locale.
        /// </summary>
        private static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

        private static GameObject Find(string name) =>
            UnityEngine.Object.FindObjectsOfType<Transform>().FirstOrDefault(t => t.name == name)?.gameObject
            ?? throw new ArgumentException($"No active object {name}");

        /// The scene and a line per active object, or one object with each component's public state.
        private static void Show(string name)
        {
            if (name == "")
            {
                Console.WriteLine($"Scene {SceneManager.GetActiveScene().buildIndex}");
                foreach (var t in UnityEngine.Object.FindObjectsOfType<Transform>())
                {
                    var anchors = t is RectTransform r ? $" anchors {r.anchorMin}..{r.anchorMax}" : "";
                    Console.WriteLine($"{t.name} position {t.position} scale {t.localScale}{anchors}");
                }
                return;
            }
            var g = Find(name);
            Console.WriteLine($"{g.name} tag {g.tag} layer {g.layer}");
            foreach (var c in g.GetComponents<Component>())
            {
                Console.WriteLine($"  {c.GetType().Name} {Members(c)}");
            }
        }

        /// <summary>
        /// Walks from the value's own type up through its base types and stops before object,
        /// Component and UnityEngine.Object. Derived types come first, so a member that hides a
        /// base member of the same name is printed once, with the derived value. A property getter
        /// that throws ends the whole show command in Run's catch.
        /// </summary>
        private static string Members(object value)
        {
            var members = new List<string>();
            for (var t = value.GetType(); t != typeof(object) && t != typeof(Component) && t != typeof(UnityEngine.Object); t = t.BaseType)
            {
                foreach (var m in t.GetMembers(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly))
                {
                    if (members.Exists(x => x.StartsWith(m.Name + "=")))
                    {
                        continue;
                    }
                    if (m is FieldInfo f)
                    {
                        members.Add($"{m.Name}={Format(f.GetValue(value))}");
                    }
                    else if (m is PropertyInfo p && p.GetIndexParameters().Length == 0)
                    {
                        members.Add($"{m.Name}={Format(p.GetValue(value))}");
                    }
                }
            }
            return "{" + string.Join(", ", members) + "}";
        }

        /// <summary>
        /// The order of cases matters. GameObjects and Components print only their name, so
        /// references don't recurse. A string is matched before IEnumerable, which it also is. A
        /// type whose ToString differs from its type name, such as a vector, prints that. Anything
        /// else prints its name if it is a UnityEngine.Object, then its members in braces.
        /// </summary>
        private static string Format(object value) => value switch
        {
            null => "null",
            GameObject or Component => ((UnityEngine.Object)value).name,
            string s => s,
            IEnumerable items => "[" + string.Join(", ", items.Cast<object>().Select(Format)) + "]",
            _ when value.ToString() != value.GetType().ToString() => value.ToString(),
            _ => (value as UnityEngine.Object)?.name + Members(value),
        };
    }
}
