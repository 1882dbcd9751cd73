using System;
using System.IO;
using System.Linq;
using SnakeGame;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test gets a fresh world, seeded Random and empty PlayerPrefs; Launch starts the game as the
// start does, and a second Launch is a restart on the same PlayerPrefs file.
public abstract class World
{
    protected readonly StringWriter output = new StringWriter();
    readonly string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
    protected Game game;
    protected MainController main => game.scene.main;
    protected UIController ui => game.scene.ui;
    protected Snake player => main.player.snake;

    protected World() => Console.SetOut(output);

    protected void Launch(bool firstFrame = true, int seed = 1)
    {
        Engine.Reset();
        PlayerPrefs.path = prefs;
        UnityEngine.Random.InitState(seed);
        game = new Game();
        if (firstFrame) Engine.Step();
    }

    // A round with only the food and bots a test asks for, on a map wide enough to keep them apart.
    protected void Play(int food, int bots)
    {
        Launch();
        main.count_food = food;
        main.count_bot = bots;
        main.size_game_map = 1000;
        Run("play");
    }

    protected void Run(params string[] commands)
    {
        foreach (string c in commands) Assert.Null(game.Command(c));
    }

    protected static void Place(Snake snake, Vector3 head) => snake.transform.position += head - snake.HeadTrans.position;

    protected static Food[] Food() => UnityEngine.Object.FindObjectsOfType<Food>();

    protected string ShopText(int i) => ui.skin_blank_list[i].Find("b_button/t_text").GetComponent<UnityEngine.UI.Text>().text;
}
