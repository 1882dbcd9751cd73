/*
 * Checks, one at a time, the rules the features rest on: turning math, how a death splits mass,
 * joystick clamping, food top-up, the order in which Escape closes panels, the shop states, bot
 * rays, the results panel and the background extent. Most tests call MoveRotation, Death,
 * LaunchRay or ShowResult directly to isolate the rule.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;

// The rules the jobs rest on, and the faults once seen in the results and the map.
public class RuleTests : World
{
    [Fact]
    public void MoveRotationTurnsTheShortWayAcrossZero()
    {
        Play(0, 0);
        // s and c are the sine and cosine of 10 degrees, so (s, c) points at yaw 10; from yaw 350
        // the short turn crosses zero and gives +0.16, and the mirrored case gives -0.16.
        float s = Mathf.Sin(10f * 3.14159265f / 180f), c = Mathf.Sqrt(1f - s * s);
        player.HeadTrans.rotation = Quaternion.Euler(new Vector3(0f, 350f, 0f));
        (player.x_dir, player.y_dir) = (s, c);
        Assert.Equal(0.16f, player.MoveRotation(), 3);
        player.HeadTrans.rotation = Quaternion.Euler(new Vector3(0f, 10f, 0f));
        (player.x_dir, player.y_dir) = (-s, c);
        Assert.Equal(-0.16f, player.MoveRotation(), 3);
    }

    [Fact]
    public void DeathSplitsTheMassOverTheBodyAndNeverBelowOne()
    {
        Play(0, 1);
        // Thirty mass over 16 pieces gives pieces of 2, while the unfed bot's 16 pieces are held
        // at the floor of 1.
        player.Mass.Value = 30;
        player.Death();
        Snake bot = main.spawn.bot_list[0].snake;
        bot.Death();
        Assert.Equal(16, Food().Count(f => f.CountFood == 2));
        Assert.Equal(16, Food().Count(f => f.CountFood == 1));
    }

    [Fact]
    public void TheJoystickOffsetIsClampedToOne()
    {
        Launch();
        game.scene.joystick.OnPointerDown(new PointerEventData { position = new Vector2(200f, 200f) });
        // From the press at (200, 200), an offset of (500, -500) clamps to (1, -1), and (-30, 60)
        // becomes (-0.3, 0.6), which is 100 pixels per unit.
        game.scene.joystick.OnDrag(new PointerEventData { position = new Vector2(700f, -300f) });
        Assert.Equal((1f, -1f), (CrossPlatformInputManager.GetAxis("Horizontal"), CrossPlatformInputManager.GetAxis("Vertical")));
        game.scene.joystick.OnDrag(new PointerEventData { position = new Vector2(170f, 260f) });
        Assert.Equal((-0.3f, 0.6f), (CrossPlatformInputManager.GetAxis("Horizontal"), CrossPlatformInputManager.GetAxis("Vertical")));
    }

    [Fact]
    public void EatenMapFoodIsToppedUpEveryFiveSeconds()
    {
        Play(10, 0);
        // With four of ten food turned off, all ten are back between 4.9 and 5.1 s.
        foreach (Food food in main.spawn.food_list.Take(4)) food.Active = false;
        game.Wait(4.9f);
        Assert.Equal(6, Food().Length);
        game.Wait(0.2f);
        Assert.Equal(10, Food().Length);
    }

    [Fact]
    public void EscapeClosesTheNewestPopupFirstAndPausesWhenNoneIsOpen()
    {
        Play(0, 0);
        // Escape closes the skins panel first and then the results panel, and it pauses only once
        // no panel is open.
        Run("esc", "menu", "skins", "esc");
        Assert.True(!ui.skins.activeSelf && ui.result.activeSelf);
        Run("esc");
        Assert.False(ui.result.activeSelf);
        Run("esc");
        Assert.True(ui.pause.activeSelf);
    }

    [Fact]
    public void TheShopOffersAnAdWhenShortThenBuysAppliesAndCancelsToTheDefault()
    {
        Launch();
        Run("skins", "skin 1");
        // With no coins, skin 1 grants the 100-coin ad instead of a purchase; at 200 coins it buys
        // for 150. Choosing it again cancels to skin 10, and once more re-applies it free.
        Assert.Equal((100, 0, "150"), (main.coin_count, PlayerPrefs.GetInt("openSkin1"), ShopText(1)));
        Run("coin", "skin 1");
        Assert.Equal((50, 1, 1, "Cancel"), (main.coin_count, PlayerPrefs.GetInt("openSkin1"), PlayerPrefs.GetInt("skin"), ShopText(1)));
        Run("skin 1");
        Assert.Equal((10, "skin10", "Apply"), (PlayerPrefs.GetInt("skin"), ui.skin_selected_image.sprite.name, ShopText(1)));
        Run("skin 1");
        Assert.Equal((50, 1, "Cancel"), (main.coin_count, PlayerPrefs.GetInt("skin"), ShopText(1)));
    }

    [Fact]
    public void BotRaysIgnoreTheirOwnTailAndFindOtherSnakes()
    {
        Play(0, 1);
        Bot bot = main.spawn.bot_list[0];
        bot.snake.HeadTrans.rotation = Quaternion.Euler(new Vector3(0f, 180f, 0f));
        // Facing -z, the ray reports -1 until the player is placed 8 units that way, and then it
        // reports 2.
        Assert.Equal(-1, bot.LaunchRay());
        Place(player, bot.snake.HeadTrans.position - new Vector3(0f, 0f, 8f));
        Assert.Equal(2, bot.LaunchRay());
        Assert.InRange(bot.snake.HeadTrans.position.z - bot.rayBlockV3.z, 4f, 8f);
    }

    [Fact]
    public void TheResultsCountTheBotsThatHitThePlayersBody()
    {
        Play(0, 1);
        Place(main.spawn.bot_list[0].snake, player.TransTailList[2].position);
        Engine.Step();
        Run("esc", "menu");
        Assert.Equal("1", ui.eat_bot.text);
    }

    [Fact]
    public void TheResultTimeKeepsWholeMinutes()
    {
        Launch();
        // 3725 s is 62 min 5 s, and the minutes are not wrapped into hours.
        main.stat_time_game = 3725f;
        ui.ShowResult();
        Assert.Equal("62:05", ui.time_game.text);
    }

    [Fact]
    public void TheBackgroundCoversTheMapExactly()
    {
        Launch();
        // A tile's right edge is its centre plus half its scaled sprite width, and the furthest
        // edge must equal the map size.
        var tiles = Object.FindObjectsOfType<SpriteRenderer>().Where(r => r.sprite == main.background_sprite)
            .Select(r => r.transform.position.x + main.background_sprite.bounds.size.x * r.transform.localScale.x / 2f);
        Assert.Equal(main.size_game_map, tiles.Max(), 3);
    }
}
