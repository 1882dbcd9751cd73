// The scene that the Unity editor held, built in code: its objects, their settings and lists, the
// prefabs under an inactive holder, and blank placeholder art. No game logic lives here.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace SnakeGame
{
    /// <summary>
    /// Keeps the objects the start drives after building: the main controller, the UI, the joystick
    /// and the play object.
    /// </summary>
    public class Scene
    {
        /// <summary>
        /// Heads and every tail part go on this layer.
        /// </summary>
        const int SnakeLayer = 8;

        public MainController main;
        public UIController ui;
        public VJoystick joystick;
        public ZoomOutIn pulse;

        // The scene's objects are made under an inactive root, then woken together as a loaded scene.
        public static Scene Build()
        {
            var scene = new Scene();
            var root = new GameObject("Scene").transform;
            // With the root inactive, AddComponent below wakes no script, so every field set here
            // is in place before any Awake.
            root.gameObject.SetActive(false);
            var prefabs = new GameObject("Prefabs").transform;
            // Never activated, so templates under it never wake and FindObjectsOfType skips them;
            // Instantiate makes parentless clones, active when the template's own flag is.
            prefabs.gameObject.SetActive(false);

            // Eleven blank sprites each, skin0 to skin10 and tail0 to tail10; the prefab snake
            // uses index 10 of both.
            var skins = Enumerable.Range(0, 11).Select(i => new Sprite { name = "skin" + i }).ToList();
            var tails = Enumerable.Range(0, 11).Select(i => new Sprite { name = "tail" + i }).ToList();

            var main = scene.main = Add<MainController>("MainController", root);
            main.count_food = 120;
            main.count_bot = 4;
            main.size_game_map = 40;
            main.k_sjatiya_sprite = 0.1f;
            // Only a name and a 1.5 by 1.5 size are set; nothing is drawn.
            main.background_sprite = new Sprite { name = "background", bounds = new Bounds { size = new Vector3(1.5f, 1.5f, 0f) } };
            main.background_transform = Make("background", root);
            main.BotPath = Make("bots", root).transform;
            main.skins_sprite_list = skins;
            main.skins_tail_sprite_list = tails;
            main.color_list = new[] { new Color(1f, 0.3f, 0.3f), new Color(0.3f, 1f, 0.3f), new Color(0.3f, 0.5f, 1f) }.ToList();
            main.cost_skin = new[] { 100, 150, 200 }.ToList();
            Add<Ads>("Ads", root);

            var camera = Add<Camera>("MainCamera", root);
            camera.pixelHeight = 1080;
            main.camera = camera.gameObject.AddComponent<MainCamera>();

            main.spawn = Add<SpawnController>("SpawnController", root);
            main.spawn.food_transform = Make("food", root).transform;

            // Passing RectTransform gives the object a RectTransform, so the cast below holds.
            var canvas = Make("Canvas", root, true, typeof(RectTransform));
            canvas.AddComponent<Canvas>();
            ((RectTransform)canvas.transform).rect = new Rect { height = 1080 };
            // One chained assignment shares this UIController among Scene, MainController and the
            // local.
            var ui = scene.ui = main.ui = canvas.AddComponent<UIController>();

            // Of the canvas screens only menu starts active; result, skins, lose and pause are
            // made hidden.
            ui.menu = Make("menu", canvas.transform);
            ui.coin_main_text = Add<Text>("coins", ui.menu.transform);
            ui.skin_selected_image = Add<Image>("skin", ui.menu.transform);
            ui.input_field_name = Add<InputField>("name", ui.menu.transform);
            scene.pulse = Add<ZoomOutIn>("play", ui.menu.transform);
            scene.pulse.scaleStart = 0.75f;
            scene.pulse.scaleEnd = 1.25f;

            ui.result = Make("result", canvas.transform, false);
            ui.max_mass = Add<Text>("size", ui.result.transform);
            ui.sum_mass = Add<Text>("eaten", ui.result.transform);
            ui.eat_bot = Add<Text>("bots", ui.result.transform);
            ui.time_game = Add<Text>("time", ui.result.transform);

            ui.skins = Make("skins", canvas.transform, false);
            ui.coin_skin_text = Add<Text>("coins", ui.skins.transform);
            // Three blanks, skin0 to skin2 in list order, as many as the colours and prices; each
            // holds i_skin and a b_button with t_text and i_coin.
            for (int i = 0; i < 3; i++)
            {
                var blank = Make("skin" + i, ui.skins.transform, true, typeof(RectTransform)).transform;
                Add<Image>("i_skin", blank);
                var button = Make("b_button", blank).transform;
                Add<Text>("t_text", button);
                Add<Image>("i_coin", button).gameObject.AddComponent<LayoutElement>();
                ui.skin_blank_list.Add((RectTransform)blank);
            }

            ui.lose = Make("lose", canvas.transform, false);
            ui.pause = Make("pause", canvas.transform, false);
            ui.pause.AddComponent<Pause>();
            ui.score_text = Add<Text>("score", canvas.transform);

            var joystick = scene.joystick = Add<VJoystick>("VJoystick", canvas.transform);
            ui.VJoystick = joystick.gameObject;
            joystick.canvas = canvas.GetComponent<Canvas>();
            joystick.camera = camera;
            joystick.BackStick = Make("BackStick", joystick.transform, true, typeof(RectTransform));
            joystick.BackStick.AddComponent<Image>();
            ((RectTransform)joystick.BackStick.transform).anchoredPosition3D = new Vector3(150f, 150f, 0f);
            joystick.Stick = Make("Stick", joystick.BackStick.transform, true, typeof(RectTransform));
            joystick.Stick.AddComponent<Image>();

            var esc = Add<VEsc>("VEsc", root);
            esc.gameObjectList.AddRange(new[] { ui.skins, ui.result, ui.pause });
            esc.pauseObj = ui.pause;
            esc.nameSceneBack = "menu";

            // Prefabs.
            var food = Make("food", prefabs);
            food.tag = "food";
            Sphere(food, 2f);
            food.AddComponent<MeshRenderer>();
            main.spawn.food_prefab = food;
            // Food is added last, after its radius 2 sphere and renderer, under the inactive
            // holder so it does not wake.
            food.AddComponent<Food>();

            main.TailPartPrefab = TailPart(prefabs, tails[10]);
            var snake = Add<Snake>("Snake", prefabs);
            var head = Make("head", snake.transform);
            head.layer = SnakeLayer;
            snake.HeadTrans = head.transform;
            snake.HeadCollider = Sphere(head, 1.5f);
            snake.HeadSpriteRenderer = head.AddComponent<SpriteRenderer>();
            snake.HeadSpriteRenderer.sprite = skins[10];
            // Three parts along -z at 1, 2 and 3 from the head, each added to the three lists at
            // the same index so they stay in step; Find gets the sprite child that TailPart made.
            for (int i = 1; i <= 3; i++)
            {
                var tail = TailPart(snake.transform, tails[10]);
                tail.tag = "bot";
                tail.transform.localPosition = new Vector3(0f, 0f, -i);
                snake.TransTailList.Add(tail.transform);
                snake.ColliderTailList.Add(tail.GetComponent<Collider>());
                snake.spriteRendererList.Add(tail.transform.Find("sprite").GetComponent<SpriteRenderer>());
            }
            main.SnakePrefab = snake.gameObject;
            main.PlayerPrefab = Make("Player", prefabs);
            main.PlayerPrefab.AddComponent<Player>();
            var bot = Add<Bot>("Bot", prefabs);
            // The mask 1 << 8 = 256 selects the snake layer alone, so RaycastAll with it meets
            // heads and tail parts but not food spheres on layer 0.
            bot.layerMask = 1 << SnakeLayer;
            main.BotPrefab = bot.gameObject;

            // Activating the root wakes the scene: each MonoBehaviour under it gets Awake then
            // OnEnable, parents before children and in the order components were added; Start
            // waits for the first Engine.Step.
            root.gameObject.SetActive(true);
            return scene;
        }

        /// <summary>
        /// A radius 1 sphere on the snake layer, with its sprite on a child named sprite, which
        /// Build finds by that name.
        /// </summary>
        static GameObject TailPart(Transform parent, Sprite sprite)
        {
            var tail = Make("tail", parent);
            tail.layer = SnakeLayer;
            Sphere(tail, 1f);
            Add<SpriteRenderer>("sprite", tail.transform).sprite = sprite;
            return tail;
        }

        static SphereCollider Sphere(GameObject g, float radius)
        {
            var c = g.AddComponent<SphereCollider>();
            c.radius = radius;
            return c;
        }

        /// <summary>
        /// types only decides whether the transform is a RectTransform; the parent setter keeps the
        /// new object at the world origin, and false clears only its own flag.
        /// </summary>
        static GameObject Make(string name, Transform parent, bool active = true, params Type[] types)
        {
            var g = new GameObject(name, types);
            g.transform.parent = parent;
            g.SetActive(active);
            return g;
        }

        /// <summary>
        /// An active child named name with one T added; under the inactive root nothing on it wakes
        /// yet.
        /// </summary>
        static T Add<T>(string name, Transform parent) where T : Component, new() => Make(name, parent).AddComponent<T>();
    }
}
