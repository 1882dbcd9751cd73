/*
 * Drives one computer-controlled snake. Init spawns a Snake under this object, routes its head's
 * food triggers into Mass, turns its death into a respawn request, and starts a detection
 * coroutine. Every 0.3 s five rays fan out from the head, and the first hit that is not the bot's
 * own tail steers it straight away from that point and marks it as fleeing. When it is not
 * fleeing, Update picks a random heading every 2.5 s of play. A respawn builds a fresh Snake at a
 * random map position and subscribes to it again.
 */
using System.Collections;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

public class Bot : MonoBehaviour
{
    MainController main;
    public Snake snake;
    [Header("AI")]
    public float rayDistance = 15f;
    public BoolReactiveProperty isRespawnSnake;
    public LayerMask layerMask;

    [HideInInspector]
    public Vector3 rayBlockV3;
    public bool isRunner;
    public float timer;

    public void Init(int num)
    {
        main = MainController.Instance;

        GameObject snakeOb = main.INSTA(main.SnakePrefab, gameObject, transform.position, 1f, "snake_bot");
        snake = snakeOb.GetComponent<Snake>();
        snake.Init();

        setColor();

        // The coroutine reads the snake field on each pass, so it goes on steering whichever snake
        // the respawn handler assigned last.
        StartCoroutine(crtDetect());

        snake.HeadTrans.gameObject.OnTriggerEnterAsObservable().Subscribe(coll =>
        {
            // Deactivating the food either moves it elsewhere or destroys it (see Food.Active),
            // and its CountFood is added to Mass, which can grow the tail.
            if (coll.gameObject.tag == "food")
            {
                Food food = coll.GetComponent<Food>();
                food.Active = false;
                snake.Mass.Value += food.CountFood;
            }
        }).AddTo(this);

        // Death only raises the flag; the respawn handler below rebuilds the snake and then clears
        // the flag.
        snake.isDead.Where(value => value == true).Subscribe(_ =>
        {
            isRespawnSnake.Value = true;
        }).AddTo(this);

        isRespawnSnake.Where(value => value == true).Subscribe(_ =>
        {
            snakeOb = main.INSTA(main.SnakePrefab, gameObject, transform.position, 1f, "snake_bot");
            snakeOb.transform.position = new Vector3(Random.value * main.size_game_map, 1f,
            Random.value * main.size_game_map);
            // If the new head lands within 10 units of the player's head, it retries once; the
            // second random position is not checked against the player.
            if (!main.player.snake.Equals(null))
            {
                if (Vector3.Distance(snakeOb.transform.position, main.player.snake.HeadTrans.position) < 10f)
                {
                    snakeOb.transform.position = new Vector3(Random.value * main.size_game_map, 1f,
             Random.value * main.size_game_map);
                }
            }
            snake = snakeOb.GetComponent<Snake>();
            snake.Init();

            // The flag is reset so the next death is a false-to-true change again, because a
            // reactive property does not notify when it is set to the value it already holds.
            isRespawnSnake.Value = false;
            setColor();

            // Each new Snake has its own isDead and head, so both subscriptions are made again
            // here; they last for this Bot's lifetime, not the snake's.
            snake.isDead.Where(value => value == true).Subscribe(v =>
            {
                isRespawnSnake.Value = true;
            }).AddTo(this);

            snake.HeadTrans.gameObject.OnTriggerEnterAsObservable().Subscribe(coll =>
            {
                if (coll.gameObject.tag == "food")
                {
                    Food food = coll.GetComponent<Food>();
                    food.Active = false;
                    snake.Mass.Value += food.CountFood;
                }
            }).AddTo(this);
        }).AddTo(this);
    }

    void setColor()
    {
        // Draws 0–9 use that skin's head and tail sprites. Draws 10–19, half of all draws, keep
        // the prefab's look and set skinNum to 10.
        int t = Random.Range(0, 20);

        if (t >= 10)
        {
            int ui = Random.Range(0, main.color_list.Count);
            snake.skinNum = 10;
        }
        else
        {
            snake.skinNum = t;
            snake.HeadSpriteRenderer.sprite = main.skins_sprite_list[t];
            foreach (SpriteRenderer sr in snake.spriteRendererList)
            {
                sr.sprite = main.skins_tail_sprite_list[t];
            }
        }
    }

    // ---------- AI -----------

    public int LaunchRay()
    {
        // Returns the index (0–4) of the first ray, taken in order far left, left, forward, right,
        // far right, that hits a collider outside this snake's tail, and stores that hit point in
        // rayBlockV3. It returns -1 when there is no such hit or no snake.
        if (!snake.Equals(null))
        {
            var list = new System.Collections.Generic.List<RaycastHit[]>();
            list.Add(Physics.RaycastAll(snake.HeadTrans.position, (-snake.HeadTrans.right * 0.8f + snake.HeadTrans.forward * 0.2f), rayDistance, layerMask));
            list.Add(Physics.RaycastAll(snake.HeadTrans.position, (-snake.HeadTrans.right * 0.3f + snake.HeadTrans.forward * 0.6f), rayDistance, layerMask));
            list.Add(Physics.RaycastAll(snake.HeadTrans.position, (snake.HeadTrans.forward), rayDistance, layerMask));
            list.Add(Physics.RaycastAll(snake.HeadTrans.position, (snake.HeadTrans.right * 0.3f + snake.HeadTrans.forward * 0.6f), rayDistance, layerMask));
            list.Add(Physics.RaycastAll(snake.HeadTrans.position, (snake.HeadTrans.right * 0.8f + snake.HeadTrans.forward * 0.2f), rayDistance, layerMask));

            for (int k = 0; k < list.Count; k++)
            {
                var rList = list[k];
                for (int i = 0; i < rList.Length; i++)
                {
                    RaycastHit hit = rList[i];
                    if (!snake.ColliderTailList.Any(value => hit.collider == value))
                    {
                        rayBlockV3 = hit.point;
                        return k;
                    }
                }
            }
        }
        return -1;
    }

    public IEnumerator crtDetect()
    {
        while (true)
        {
            yield return new WaitForSeconds(.3f);

            int numRayDetected = LaunchRay();
            if (numRayDetected != -1)
            {
                // Steers along the vector from the hit point to the head, away from the obstacle.
                // A hit 3 units along +x and 4 along +z gives x_dir -3 and y_dir -4; y_dir maps to
                // world z.
                snake.x_dir = -(rayBlockV3.x - snake.HeadTrans.position.x);
                snake.y_dir = -(rayBlockV3.z - snake.HeadTrans.position.z);
                isRunner = true;
            }
            else
            {
                isRunner = false;
            }
        }
    }

    void Update()
    {
        // While the bot is fleeing, timer is pinned at 1, so after it stops fleeing it waits
        // another 1.5 s before a random turn, and random turns happen only while a game is
        // running.
        timer += Time.deltaTime;
        if (!isRunner)
        {
            if (timer > 2.5f)
            {
                if (MainController.Instance.is_game)
                {
                    timer = 0f;
                    snake.x_dir = Random.Range(-1f,1f);
                    snake.y_dir = Random.Range(-1f, 1f);
                    // If both values are 0, MoveRotation would compute acos of 0/0, so the heading
                    // falls back to straight along +z.
                    if(snake.x_dir == 0f && snake.y_dir == 0f){
                        snake.y_dir = 1f;
                    }
                }
            }
        }
        else {
            timer = 1f;
        }
    }
}
