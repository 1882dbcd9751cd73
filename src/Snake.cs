/*
 * Moves a snake whose head advances at a constant speed and turns toward the (x_dir, y_dir)
 * heading, where y_dir is world z. Every distance_part / speed seconds the head's pose is pushed
 * onto capped path lists, and tail part i chases the entry i places back from the newest, so the
 * body follows the head's trail. Gaining mass past a threshold adds tail parts. A head touching a
 * "bot"-tagged collider that is not its own tail kills the snake and scatters food along its body.
 * Init must run before Update does anything.
 */
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

public class Snake : MonoBehaviour
{
    MainController main;

    public Transform HeadTrans;
    public Collider HeadCollider;
    public MeshRenderer HeadMeshRenderer;
    public SpriteRenderer HeadSpriteRenderer;
    public List<Transform> TransTailList;
    public List<Collider> ColliderTailList;
    public List<SpriteRenderer> spriteRendererList;

    [Header("Control")]
    public float x_dir = 1;
    public float y_dir = 1;

    [Header("Settings")]
    public float distance_part = 1f;
    public float speed = 2f;
    public float speedRot = 0.8f;
    public int massForChange = 50;
    public int skinNum = 10;
    public int CountPoints = 3;

    [Header("Stat")]
    public IntReactiveProperty Mass;
    public bool isActivate = false;
    public BoolReactiveProperty isDead;

    private List<Vector3> pathPosList;
    private List<Quaternion> pathRotList;
    float timer;
    private float timer_check;

    public void Init()
    {
        main = MainController.Instance;
        pathPosList = new List<Vector3>();
        pathRotList = new List<Quaternion>();

        // The sampling interval is the time it takes to travel one part spacing: distance_part 1
        // at speed 2 gives a sample every 0.5 s, so samples land about one spacing apart.
        timer_check = (distance_part / speed);

        // Seeds one sample per tail part plus one, all at the head's spawn pose.
        for (int i = 0; i < TransTailList.Count + 1; i++)
        {
            pathPosList.Add(HeadTrans.position);
            pathRotList.Add(HeadTrans.rotation);
        }

        Mass.Subscribe(value =>
        {
            // The threshold rises with length: with massForChange 50, a CountPoints of 3 needs 50
            // and a CountPoints of 4 needs 100. Each Mass change calls AddTailPart at most once,
            // so one large gain adds a single part.
            if (value >= (massForChange * (CountPoints - 2)))
            {
                AddTailPart();
            }
        }).AddTo(this);

        // Tail parts are also tagged "bot" (see AddTailPart), so touching any other snake's body
        // is fatal.
        HeadTrans.gameObject.OnTriggerEnterAsObservable().Where(coll => coll.tag == "bot")
        .Where(coll => !ColliderTailList.Any(value => value == coll))
        .Subscribe(coll =>
        {
            // A bot whose head hits the player's body counts as eaten by the player.
            if (main.player.snake.ColliderTailList.Contains(coll)) main.stat_eat_bot++;
            Death();
        }).AddTo(this);

        isActivate = true;
    }

    public void AddTailPart()
    {
        CountPoints++;
        // The new part starts at the last part's pose and separates as Move pulls it toward its
        // own path sample.
        GameObject tail = main.INSTA(main.TailPartPrefab, gameObject,
        TransTailList[TransTailList.Count - 1].position, 1f, "tail_" + CountPoints);
        tail.transform.rotation = TransTailList[TransTailList.Count - 1].rotation;
        TransTailList.Add(tail.transform);
        ColliderTailList.Add(tail.GetComponent<Collider>());
        SpriteRenderer sr = tail.transform.Find("sprite").GetComponent<SpriteRenderer>();
        spriteRendererList.Add(sr);

        // skinNum indexes skins_tail_sprite_list, so the default skin 10 needs an entry at index
        // 10.
        sr.sprite = main.skins_tail_sprite_list[skinNum];

        tail.tag = "bot";

        // At the moment of growth, every part except the new one is nudged once, by up to speed ×
        // 0.2, toward its path target.
        if (pathPosList.Count >= CountPoints - 1)
        {
            for (int i = 0; i < TransTailList.Count - 1; i++)
            {
                TransTailList[i].position = Vector3.MoveTowards(TransTailList[i].position,
                pathPosList[pathPosList.Count - 1 - i], speed * .2f);
            }
        }
    }

    public void Death()
    {
        isDead.Value = true;
        // Each drop is Mass / (tail parts × countFoodSnake) food, with a minimum of 1. For
        // example, Mass 120 with 6 parts and countFoodSnake 4 gives 5. One drop lands at the head
        // and one at each part, and isDead is set first, so its subscribers run before any food
        // spawns.
        int countFood = Mass.Value / (ColliderTailList.Count * MainController.Instance.countFoodSnake);
        countFood = countFood == 0 ? 1 : countFood;
        HeadCollider.enabled = false;
        main.spawn.RespawnFoodSnake(HeadTrans.position, countFood);
        for (int i = 0; i < ColliderTailList.Count; i++)
        {
            ColliderTailList[i].enabled = false;
            main.spawn.RespawnFoodSnake(TransTailList[i].position, countFood);
        }
        Destroy(gameObject, .1f);
    }

    public float MoveRotation()
    {
        // The target heading is measured from +z: acos(y/len) gives 0–180°, which is mirrored to
        // 180–360° when x is negative, so x -1 and y 0 give 270°. For a nonzero x, a difference
        // beyond 180° is wrapped so the turn goes the short way. The result scaled by speedRot/100
        // is this frame's yaw step.
        float angle = HeadTrans.rotation.eulerAngles.y;
        float vectorRot = Mathf.Acos(y_dir / Mathf.Sqrt(y_dir * y_dir + x_dir * x_dir)) * Mathf.Rad2Deg;
        vectorRot = (x_dir < 0f) ? (360f - vectorRot) : vectorRot;

        float rot = vectorRot - angle;

        if (Mathf.Abs(vectorRot - angle) > 180f && x_dir < 0)
        {
            rot = -(360f - rot);
        }

        if (Mathf.Abs(vectorRot - angle) > 180f && x_dir > 0)
        {
            rot = 360f + rot;
        }

        return rot * speedRot / 100;
    }

    void Move()
    {
        // Part i (0 is nearest the head) moves at most speed × deltaTime toward the i-th newest
        // sample, but only once the list holds CountPoints samples.
        if (pathPosList.Count >= CountPoints)
        {
            for (int i = 0; i < TransTailList.Count; i++)
            {
                TransTailList[i].position = Vector3.MoveTowards(TransTailList[i].position,
                    pathPosList[pathPosList.Count - 1 - i], speed * Time.deltaTime);
            }
        }

        if (pathRotList.Count >= CountPoints && !main.is_pause)
        {
            for (int i = 0; i < TransTailList.Count; i++)
            {
                // Rotation turns at most speedRot × 2 degrees per frame.
                TransTailList[i].rotation = Quaternion.RotateTowards(TransTailList[i].rotation,
                     pathRotList[pathRotList.Count - 1 - i], speedRot * 2);
            }
        }
    }

    void Update()
    {
        if (isActivate)
        {
            if (!isDead.Value)
            {
                if (!main.is_pause)
                {
                    HeadTrans.Translate(0f, 0f, speed * Time.deltaTime);
                    HeadTrans.Rotate(0f, MoveRotation(), 0f);

                    timer += Time.deltaTime;
                    if (timer >= timer_check)
                    {
                        // Subtracting instead of zeroing keeps the leftover time, so the sampling
                        // rate does not drift.
                        timer -= (timer_check);
                        // Both lists are capped at CountPoints entries, oldest first, so the cap
                        // grows as the tail does.
                        if (pathPosList.Count >= CountPoints)
                        {
                            pathPosList.RemoveAt(0);
                        }
                        pathPosList.Add(HeadTrans.position);
                        if (pathRotList.Count >= CountPoints)
                        {
                            pathRotList.RemoveAt(0);
                        }
                        pathRotList.Add(HeadTrans.rotation);
                    }
                    Move();
                }
            }
        }
    }
}
