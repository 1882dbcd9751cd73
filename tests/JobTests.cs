/*
 * Drives the game through the World base with one test per feature: launch defaults, starting a
 * round, steering, eating, bot and player deaths, pause, the shop, coins, the stored name,
 * restarts, ads and the pulse. Each test starts with Launch or Play, feeds named commands through
 * Run or calls components directly, then advances time with game.Wait or Engine.Step. It asserts
 * on scene objects, PlayerPrefs and the console text captured in output.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;

// One test for each job of the game.
public class JobTests : World
{
    [Fact]
    public void LaunchSeedsProgressShowsTheMenuTilesTheMapAndMayShowAnAd()
    {
        // Picks the first seed from 0 to 99 whose first Random.value after seeding is at most 0.2,
        // the draw under which this test expects the launch ad.
        int seed = Enumerable.Range(0, 100).First(s => { Random.InitState(s); return Random.value <= 0.2f; });
        Launch(seed: seed);
        // A first launch on an empty prefs file writes the defaults, skin 10 and zero coins, along
        // with the name key.
        Assert.Equal((10, 0, ""), (PlayerPrefs.GetInt("skin"), PlayerPrefs.GetInt("coin"), PlayerPrefs.GetString("name")));
        // Ten purchase flags, openSkin0 to openSkin9, are created and all start at 0.
        Assert.True(Enumerable.Range(0, 10).All(i => PlayerPrefs.HasKey("openSkin" + i) && PlayerPrefs.GetInt("openSkin" + i) == 0));
        Assert.True(ui.menu.activeSelf);
        Assert.Equal(("0", "skin10"), (ui.coin_main_text.text, ui.skin_selected_image.sprite.name));
        Assert.Equal(9, Object.FindObjectsOfType<SpriteRenderer>().Count(r => r.sprite == main.background_sprite));
        // The ad must be absent at 6.9 s and present by 7.1 s, which pins its delay to that
        // window.
        game.Wait(6.9f);
        Assert.DoesNotContain("[ad]", output.ToString());
        game.Wait(0.2f);
        Assert.Contains("[ad] video", output.ToString());
    }

    [Fact]
    public void PlaySpawnsThePlayerFoodAndBotsAndRunsTheClock()
    {
        Launch();
        // Joystick input begun on the menu must not carry into the round, so the axis reads 0
        // after play.
        game.scene.joystick.OnPointerDown(new PointerEventData { position = new Vector2(200f, 200f) });
        game.scene.joystick.OnDrag(new PointerEventData { position = new Vector2(250f, 200f) });
        Run("play");
        Assert.False(ui.menu.activeSelf);
        Assert.True(main.is_game);
        Assert.Equal(0f, CrossPlatformInputManager.GetAxis("Horizontal"));
        Assert.InRange(player.HeadTrans.position.x, 4f, 36f);
        Assert.InRange(player.HeadTrans.position.z, 4f, 36f);
        // Without Play's overrides, the round uses the default 120 food and 4 bots.
        Assert.Equal(120, Food().Length);
        Assert.Equal(4, Object.FindObjectsOfType<Bot>().Length);
        Run("wait 1");
        Assert.InRange(main.stat_time_game, 0.95f, 1.05f);
        Vector3 head = player.HeadTrans.position, camera = main.camera.transform.position;
        // The camera sits 60 units straight above the head.
        Assert.Equal((head.x, 60f, head.z), (camera.x, camera.y, camera.z));
    }

    [Fact]
    public void KeysSteerTheSnakeAndTheTailFollows()
    {
        Play(0, 0);
        Vector3 start = player.HeadTrans.position;
        // Holding D for 3 s turns the yaw to between 45 and 90 degrees and carries the head along
        // +x.
        Run("hold D 3");
        Assert.InRange(player.HeadTrans.rotation.eulerAngles.y, 45f, 90f);
        Assert.True(player.HeadTrans.position.x > start.x + 1f);
        // The first tail segment stays within 2 units of the head yet is more than 3 from the
        // start, so it trails the head rather than staying put.
        Assert.True(Vector3.Distance(player.TransTailList[0].position, player.HeadTrans.position) < 2f);
        Assert.True(Vector3.Distance(player.TransTailList[0].position, start) > 3f);
    }

    [Fact]
    public void TheJoystickSteersTheSnake()
    {
        Play(0, 0);
        // Dragging 100 pixels left turns the yaw to between 270 and 315 degrees, the mirror of the
        // key test, and the axis is back at 0 after the drag.
        Run("drag -100 0 3");
        Assert.InRange(player.HeadTrans.rotation.eulerAngles.y, 270f, 315f);
        Assert.Equal(0f, CrossPlatformInputManager.GetAxis("Horizontal"));
    }

    [Fact]
    public void ThePlayerEatsFoodThatSlidesToItsHeadAndGrows()
    {
        Play(1, 0);
        Food food = main.spawn.food_list[0];
        // The 50-mass piece, placed 3 units ahead, has not reached the head after 0.1 s and has
        // been eaten by 0.3 s.
        food.CountFood = 50;
        food.transform.position = player.HeadTrans.position + player.HeadTrans.forward * 3f;
        game.Wait(0.1f);
        Assert.Equal(0, player.Mass.Value);
        game.Wait(0.2f);
        Assert.False(food.Active);
        Assert.Equal((50, 50, "Score: 50"), (player.Mass.Value, main.stat_eat_mass, ui.score_text.text));
        Assert.Equal(4, player.TransTailList.Count);
        // The only map food is active again within 5 s of being eaten.
        game.Wait(5f);
        Assert.True(food.Active);
    }

    [Fact]
    public void BotsWanderEatDieOnABodyLeaveFoodAndRespawn()
    {
        Play(1, 2);
        Bot a = main.spawn.bot_list[0], b = main.spawn.bot_list[1];
        Food food = main.spawn.food_list[0];
        // Food put on bot a's head is eaten on the very next step, adding 1 mass.
        food.transform.position = a.snake.HeadTrans.position;
        Engine.Step();
        Assert.Equal(1, a.snake.Mass.Value);
        Assert.False(food.Active);
        Snake dead = a.snake;
        // Moving a's head onto b's third segment kills a in one step; its body drops 16 pieces
        // marked to be destroyed once eaten, and the bot gets a new snake at once.
        Place(dead, b.snake.TransTailList[2].position);
        Engine.Step();
        Assert.True(dead.isDead.Value);
        Assert.Equal(16, Food().Count(f => f.isDestroyAfterEated));
        Assert.NotSame(dead, a.snake);
        Assert.False(a.snake.isDead.Value);
        game.Wait(2.6f);
        // Unity's == reports a destroyed object as null, so the dead snake is gone within 2.6 s.
        Assert.True(dead == null);
        Assert.NotEqual((1f, 1f), (a.snake.x_dir, a.snake.y_dir));
    }

    [Fact]
    public void ThePlayerDiesOnABotsBodyAndSeesTheResults()
    {
        Play(0, 1);
        // With the head on the bot's third segment, the next step ends the round and shows the
        // lose panel.
        Place(player, main.spawn.bot_list[0].snake.TransTailList[2].position);
        Engine.Step();
        Assert.True(ui.lose.activeSelf);
        Assert.False(main.is_game);
        // There is no map food, so all 16 pieces come from the player's body.
        Assert.Equal(16, Food().Length);
        // Results and menu replace the lose panel between 1.9 and 2.1 s after death, along with a
        // video ad.
        game.Wait(1.9f);
        Assert.False(ui.result.activeSelf);
        game.Wait(0.2f);
        Assert.True(ui.menu.activeSelf && ui.result.activeSelf && !ui.lose.activeSelf);
        Assert.Equal(("3", "0", "00:00"), (ui.max_mass.text, ui.sum_mass.text, ui.time_game.text));
        Assert.Contains("[ad] video", output.ToString());
    }

    [Fact]
    public void PauseStopsTimeResumeGoesOnAndMenuEndsTheRound()
    {
        Play(0, 0);
        // Escape pauses the round, and a further second moves neither the head nor the round
        // clock.
        Run("wait 1", "esc");
        Assert.True(ui.pause.activeSelf && main.is_pause);
        Vector3 head = player.HeadTrans.position;
        float time = main.stat_time_game;
        Run("wait 1");
        Assert.Equal((head, time), (player.HeadTrans.position, main.stat_time_game));
        Run("resume", "wait 1");
        Assert.False(main.is_pause);
        Assert.True(main.stat_time_game > time + 0.9f);
        // Leaving from the pause menu ends the round, shows results over the menu and leaves time
        // scale at 1.
        Run("esc", "menu");
        Assert.False(main.is_game);
        Assert.True(ui.menu.activeSelf && ui.result.activeSelf && !ui.pause.activeSelf);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void ABoughtSkinIsWornInTheNextRoundAndBotsWearRandomSkins()
    {
        Launch();
        // One coin command grants 100, exactly the price of skin 0.
        Run("coin", "skins");
        Assert.Equal(new[] { "100", "150", "200" }, Enumerable.Range(0, 3).Select(ShopText));
        Run("skin 0");
        Assert.Equal(("0", "Cancel", "skin0"), (ui.coin_main_text.text, ShopText(0), ui.skin_selected_image.sprite.name));
        Run("back", "play");
        Assert.Equal("skin0", player.HeadSpriteRenderer.sprite.name);
        Assert.All(player.spriteRendererList, r => Assert.Equal("tail0", r.sprite.name));
        Assert.All(main.spawn.bot_list, b => Assert.Equal("skin" + b.snake.skinNum, b.snake.HeadSpriteRenderer.sprite.name));
        Assert.True(main.spawn.bot_list.Select(b => b.snake.skinNum).Distinct().Count() > 1);
    }

    [Fact]
    public void AddCoinGrantsCoinsOnlyWhenTheRewardedAdWasShown()
    {
        // The ad service is initialised only by the first frame, so coin grants nothing before it;
        // after one step, coin grants 100, saves it and logs a rewarded video.
        Launch(firstFrame: false);
        Run("coin");
        Assert.Equal("0", ui.coin_main_text.text);
        Engine.Step();
        Run("coin");
        Assert.Equal(("100", 100), (ui.coin_main_text.text, PlayerPrefs.GetInt("coin")));
        Assert.Contains("[ad] rewardedVideo", output.ToString());
    }

    [Fact]
    public void TheEnteredNameShowsAtTheNextLaunch()
    {
        Launch();
        Run("name Ann Lee");
        // A second Launch reads the same prefs file, so the typed name is restored into the input
        // field.
        Launch();
        Assert.Equal("Ann Lee", ui.input_field_name.text);
    }

    [Fact]
    public void CoinsAndSkinsSurviveARestart()
    {
        Launch();
        // Three coin grants give 300 and skin 2 costs 200, which leaves 100; a restart keeps that
        // balance, the selection and the owned flag.
        Run("coin", "coin", "coin", "skins", "skin 2");
        Launch();
        Assert.Equal(("100", "skin2"), (ui.coin_main_text.text, ui.skin_selected_image.sprite.name));
        Run("skins");
        Assert.Equal(new[] { "100", "150", "Cancel" }, Enumerable.Range(0, 3).Select(ShopText));
    }

    [Fact]
    public void TheAdsComponentInitialisesTheServiceAndShowsVideos()
    {
        Launch(firstFrame: false);
        Assert.False(Advertisement.isInitialized);
        Engine.Step();
        Assert.True(Advertisement.isInitialized);
        Ads.Instance.ShowAd();
        Assert.True(Ads.Instance.ShowRewAd());
        // Carriage returns are stripped, so the order check holds with either line ending.
        Assert.Equal("[ad] video\n[ad] rewardedVideo\n", output.ToString().Replace("\r", ""));
    }

    [Fact]
    public void ThePulseSwingsBetweenThreeQuartersAndFiveQuarters()
    {
        Launch();
        // Over 120 frames the pulse scale reaches both ends of its swing.
        var sizes = Enumerable.Range(0, 120).Select(_ => { Engine.Step(); return game.scene.pulse.transform.localScale.x; }).ToList();
        Assert.InRange(sizes.Min(), 0.75f, 0.76f);
        Assert.InRange(sizes.Max(), 1.24f, 1.25f);
    }
}
