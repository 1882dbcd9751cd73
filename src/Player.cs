/*
 * Builds the player's snake and links it to the game. It applies the chosen skin, pulls touched
 * food into the head before counting it, records the point count and ends the game on death, and
 * updates the score label when Mass changes. Update feeds the cross-platform input axes into the
 * snake's heading during play.
 */
using UniRx;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using UniRx.Triggers;
using DG.Tweening;

public class Player : MonoBehaviour
{
    MainController main;

    public Snake snake;

    public void Init()
    {
        main = MainController.Instance;

        GameObject snakeOb = main.INSTA(main.SnakePrefab, gameObject, transform.position, 1f, "snake");
        snake = snakeOb.GetComponent<Snake>();
        snake.Init();


        snake.skinNum = main.skin_number;
        // Skin numbers of 10 and above keep the prefab's default sprites.
        if (main.skin_number < 10)
        {
            snake.HeadSpriteRenderer.sprite = main.skins_sprite_list[main.skin_number];
            foreach (SpriteRenderer sr in snake.spriteRendererList)
            {
                sr.sprite = main.skins_tail_sprite_list[main.skin_number];
            }
        }

        snake.HeadTrans.gameObject.OnTriggerEnterAsObservable().Subscribe(coll =>
        {
            if (coll.gameObject.tag == "food")
            {
                Food food = coll.GetComponent<Food>();
                // The food is counted only when the 0.2 s DOTween move to one unit ahead of the
                // head completes, so Mass and the stats change after that delay.
                food.transform.DOMove(snake.HeadTrans.position + snake.HeadTrans.forward, .2f).
                OnComplete(() =>
                {
                    food.Active = false;
                    snake.Mass.Value += food.CountFood;
                    main.stat_eat_mass += food.CountFood;
                });
            }
        }).AddTo(this);

        snake.isDead.Where(value => value == true).Subscribe(_ =>
        {
            // stat_max_mass receives CountPoints, the snake's point count, not its Mass.
            main.stat_max_mass = snake.CountPoints;
            main.EndGame();
        }).AddTo(this);

        snake.Mass.Where(value => value > 0).Subscribe(value =>
        {
            main.ui.score_text.text = "Score: " + value;
        }).AddTo(this);
    }

    void Update()
    {

        if (MainController.Instance.is_game)
        {
            snake.x_dir = CrossPlatformInputManager.GetAxis("Horizontal");
            snake.y_dir = CrossPlatformInputManager.GetAxis("Vertical");
            // With no input the snake heads along +z instead of leaving both axes at 0, which
            // MoveRotation cannot turn into an angle.
            if (CrossPlatformInputManager.GetAxis("Horizontal") == 0f && CrossPlatformInputManager.GetAxis("Vertical") == 0f)
            {
                snake.y_dir = 1f;
            }
        }
    }
}
