// The start: builds the scene, runs frames at 60 a second of game time, takes one typed command a
// line (keys, the joystick, the scene's buttons) and prints what the screen shows after each.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;

namespace SnakeGame
{
    /// <summary>
    /// Game owns the built scene and turns each typed command into frames, key presses, pointer
    /// events or button calls, then describes what is on screen.
    /// </summary>
    public class Game
    {
        /// <summary>
        /// Printed for an unknown verb, a missing or unreadable argument, and for hold with Escape,
        /// which has esc instead.
        /// </summary>
        public const string Help = "commands: wait S | hold W|A|S|D S | drag DX DY S | esc | play | skins | skin N | back | coin | menu | resume | name TEXT";

        public readonly Scene scene = Scene.Build();

        public static void Main()
        {
            var game = new Game();
            // One frame first, so active scripts have had Start and one Update before the opening
            // screen prints.
            Engine.Step();
            Console.WriteLine(game.Screen());
            for (string line; (line = Console.ReadLine()) != null;)
            {
                if (line.Trim().Length == 0) continue;
                string error = game.Command(line);
                // Command gives null once it has done its work, and then the screen is printed.
                Console.WriteLine(error ?? game.Screen());
            }
        }

        public void Wait(float seconds)
        {
            // Counts whole frames: 0.5 s is 30 frames, 0.01 s gives 0.6, rounded to 1, and 0.005 s
            // gives 0.3, rounded to 0, so nothing runs.
            for (int i = 0, n = (int)Math.Round(seconds / Engine.FrameTime); i < n; i++) Engine.Step();
        }

        // Runs one command; returns what to print instead of the screen when it can't be done.
        public string Command(string line)
        {
            // The verb and the whole rest, so name keeps its spaces while the other verbs split
            // the rest on spaces into a.
            string[] w = line.Trim().Split(' ', 2);
            string[] a = w.Length > 1 ? w[1].Split(' ', StringSplitOptions.RemoveEmptyEntries) : new string[0];
            UIController ui = scene.ui;
            // Each button command names the screen that must be showing; this table is used only
            // when the switch below matches no verb.
            var buttons = new Dictionary<string, (GameObject screen, Action press)>
            {
                ["play"] = (ui.menu, ui.PlayButton),
                ["skins"] = (ui.menu, ui.ShowSkins),
                ["back"] = (ui.skins, ui.BackSkin),
                ["coin"] = (ui.menu, ui.AddCoin),
                ["menu"] = (ui.pause, ui.ButtonMenu),
                ["resume"] = (ui.pause, () => ui.pause.SetActive(false)),
            };
            try
            {
                switch (w[0])
                {
                    case "wait":
                        Wait(Number(a[0]));
                        return null;
                    case "hold":
                        // After upper-casing, w, a, s and d parse, as do the enum's numbers; other
                        // text throws ArgumentException and so gives Help.
                        var key = Enum.Parse<KeyCode>(a[0].ToUpperInvariant());
                        if (key == KeyCode.Escape) return Help;
                        // Step clears just-pressed after the first frame, so scripts see
                        // GetKeyDown once and GetKey on each waited frame.
                        Engine.Press(key);
                        Wait(Number(a[1]));
                        Engine.Release(key);
                        // This frame shows GetKeyUp to the scripts before the command returns; if
                        // the wait rounded to no frames, it sees the press and the release
                        // together.
                        Engine.Step();
                        return null;
                    case "drag":
                        var touch = new Vector2(200f, 200f);
                        // Pointer down at a fixed point, one drag to it plus (DX, DY), S seconds
                        // of frames held there, then pointer up; no frame runs after the release.
                        scene.joystick.OnPointerDown(new PointerEventData { position = touch });
                        scene.joystick.OnDrag(new PointerEventData { position = new Vector2(touch.x + Number(a[0]), touch.y + Number(a[1])) });
                        Wait(Number(a[2]));
                        scene.joystick.OnPointerUp(new PointerEventData { position = touch });
                        return null;
                    case "esc":
                        // Escape is down for exactly one frame; its release shows as GetKeyUp only
                        // in the next frame that a later command runs.
                        Engine.Press(KeyCode.Escape);
                        Engine.Step();
                        Engine.Release(KeyCode.Escape);
                        return null;
                    case "skin":
                        if (!ui.skins.activeInHierarchy) return "the skin shop is not open";
                        ui.ButtonSelectSkin(int.Parse(a[0]));
                        return null;
                    case "name":
                        if (!ui.menu.activeInHierarchy) return "the menu is not open";
                        // The rest of the line, spaces included, or empty text when name stands
                        // alone.
                        ui.input_field_name.text = w.Length > 1 ? w[1] : "";
                        ui.EnterName();
                        return null;
                }
                if (!buttons.TryGetValue(w[0], out var button)) return Help;
                if (!button.screen.activeInHierarchy) return "no " + w[0] + " button on the screen";
                button.press();
                return null;
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
            {
                return Help;
            }
        }

        /// <summary>
        /// Invariant culture, so 0.5 reads as one half on any locale.
        /// </summary>
        static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        public string Screen()
        {
            MainController main = scene.main;
            UIController ui = main.ui;
            var s = new StringBuilder();
            var open = new[] { ui.menu, ui.skins, ui.result, ui.lose, ui.pause }.Where(g => g.activeInHierarchy).Select(g => g.name);
            s.AppendLine("screens: " + string.Join(", ", open));
            s.AppendLine($"menu: coins {ui.coin_main_text.text}, name '{ui.input_field_name.text}', skin {ui.skin_selected_image.sprite.name}");
            s.AppendLine($"round: {(main.is_game ? "on" : "off")}{(main.is_pause ? ", paused" : "")}, time {main.stat_time_game:F1} s, {ui.score_text.text}");
            // The player line is left out while main.player is null.
            Snake snake = main.player == null ? null : main.player.snake;
            if (snake != null)
                s.AppendLine($"player: mass {snake.Mass.Value}, tail parts {snake.TransTailList.Count}, head {snake.HeadTrans.position}, " +
                    $"heading {snake.HeadTrans.rotation.eulerAngles.y:F0}, camera {main.camera.transform.position}");
            s.AppendLine("bots: " + string.Join(", ", main.spawn.bot_list.Select(b => b.gameObject.name + " " + b.snake.HeadTrans.position))
                + $"; food: {UnityEngine.Object.FindObjectsOfType<Food>().Length}");
            if (ui.result.activeInHierarchy)
                s.AppendLine($"results: size {ui.max_mass.text}, eaten {ui.sum_mass.text}, bots eaten {ui.eat_bot.text}, time {ui.time_game.text}");
            if (ui.skins.activeInHierarchy)
                s.AppendLine($"shop: coins {ui.coin_skin_text.text}; " + string.Join(" | ", ui.skin_blank_list.Select(b => b.gameObject.name + " " + b.Find("b_button/t_text").GetComponent<UnityEngine.UI.Text>().text)));
            return s.ToString().TrimEnd();
        }
    }
}
