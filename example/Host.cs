/*
 * Drives the game the way a player would, then reports what is on screen. Command splits one text
 * line into a tap, drag, UI click or wait. Touches are given in world units, converted through the
 * main camera and fed to Engine as finger 0, with an Engine.Step after each phase. Screen then
 * builds a plain-text snapshot from the active objects.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Plays the player's part: touches in world units turned into screen touches, UI clicks and
    /// waits, and the screen printed as text.
    /// </summary>
    public static class Host
    {
        /// <summary>
        /// Needs a camera tagged MainCamera in the loaded scene. The returned Vector3 is narrowed
        /// to Vector2, which drops the depth.
        /// </summary>
        static Vector2 ToScreen(float x, float y) => UnityEngine.Camera.main.WorldToScreenPoint(new Vector3(x, y, 0));

        public static void Tap(float x, float y)
        {
            // Each phase gets its own Step, so the game sees the start and the end of the touch in
            // separate frames.
            Engine.Touch(0, ToScreen(x, y), TouchPhase.Began);
            Engine.Step();
            Engine.Touch(0, ToScreen(x, y), TouchPhase.Ended);
            Engine.Step();
        }

        public static void Drag(float x1, float y1, float x2, float y2, int steps = 20)
        {
            Engine.Touch(0, ToScreen(x1, y1), TouchPhase.Began);
            Engine.Step();
            for (int i = 1; i <= steps; i++)
            {
                // For example, dragging from (0, 0) to (2, 0) with 20 steps gives x = 0.1 at i = 1
                // and x = 2 at i = 20, so the last Moved is already at the end point. With steps
                // of 0 or less, no Moved phase is sent.
                Engine.Touch(0, ToScreen(x1 + (x2 - x1) * i / steps, y1 + (y2 - y1) * i / steps), TouchPhase.Moved);
                Engine.Step();
            }
            Engine.Touch(0, ToScreen(x2, y2), TouchPhase.Ended);
            Engine.Step();
        }

        public static void Click(string name)
        {
            // FindObjectsOfType returns only active objects, so a button on a hidden panel is
            // reported as missing. If names repeat, the first match wins, and Invoke calls the
            // listeners without checking whether the button is interactable.
            Button button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == name)
                ?? throw new ArgumentException("no active button " + name);
            button.onClick.Invoke();
            Engine.Step();
        }

        public static void Wait(float seconds) => Engine.Run(seconds);

        /// <summary>Runs one command: tap X Y, drag X1 Y1 X2 Y2, click NAME or wait SECONDS.</summary>
        public static void Command(string line)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Words that are not numbers become NaN instead of being dropped, so the counts
            // checked below cover every word after the first. The invariant culture makes "1.5"
            // parse the same on any locale.
            float[] n = words.Skip(1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : float.NaN).ToArray();
            // A blank line gives null and falls to default, which throws the ArgumentException
            // that Main catches and prints.
            switch (words.FirstOrDefault())
            {
                case "tap" when n.Length == 2: Tap(n[0], n[1]); break;
                case "drag" when n.Length == 4: Drag(n[0], n[1], n[2], n[3]); break;
                // Click counts words rather than numbers, because a name does not parse as a
                // float.
                case "click" when words.Length == 2: Click(words[1]); break;
                case "wait" when n.Length == 1: Wait(n[0]); break;
                default: throw new ArgumentException("commands: tap X Y | drag X1 Y1 X2 Y2 | click NAME | wait SECONDS");
            }
        }

        /// <summary>
        /// Keeps up to two decimals, so 1.234 prints as 1.23 and 3.4 as 3.4.
        /// </summary>
        static string At(Vector3 p) => string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##})", p.x, p.y);

        /// <summary>The display, the active minigame, the texts shown and what can be touched or clicked.</summary>
        public static string Screen()
        {
            var s = new StringBuilder();
            string[] minigames = { "cash register", "market", "table" };
            // These names follow the child order under Game built in Scenes (CashRegister, Market,
            // Table); a negative Game.game prints none.
            s.AppendLine(string.Format(CultureInfo.InvariantCulture, "== {0:0.0}s  scene {1}  minigame {2}", Time.time, Engine.loadedScene,
                Game.game >= 0 ? minigames[Game.game] : "none"));
            GameObject display = GameObject.Find("display");
            // GameObject.Find skips inactive objects, so this line is absent while the Market that
            // owns "display" is hidden.
            if (display) s.AppendLine("display: " + display.GetComponent<TMP_Text>().text);
            foreach (TMP_Text text in UnityEngine.Object.FindObjectsOfType<TMP_Text>().Where(t => t.name != "display" && t.text != ""))
                s.AppendLine($"text {text.name}: {text.text}");
            // Only enabled colliders are listed, at world positions in the same units that tap
            // takes; a clothe whose collider Scanner switched off drops out.
            s.AppendLine("touch: " + string.Join("  ", UnityEngine.Object.FindObjectsOfType<Collider2D>()
                .Where(c => c.enabled).Select(c => c.name + " " + At(c.transform.position))));
            s.AppendLine("click: " + string.Join("  ", UnityEngine.Object.FindObjectsOfType<Button>().Select(b => b.name)));
            return s.ToString();
        }
    }
}
