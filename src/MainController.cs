/*
 * Holds global game state and settings behind a static Instance that is set in Awake, which also
 * loads saved progress, opens the menu, tiles the background and schedules a possible ad.
 * StartGame destroys the bots, food and players left from an earlier round, then spawns the
 * player, binds the camera to it and spawns the rest. EndGame shows the lose screen and returns to
 * the menu with results after 2 s; EndGameMenu does the same at once. INSTA is the shared helper
 * that other classes use to clone and place objects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainController : MonoBehaviour
{
    public static MainController Instance;

    [Header("Controllers")]
    public MainCamera camera;
    public SpawnController spawn;
    public UIController ui;

    [Header("Prefabs")]
    public GameObject TailPartPrefab;
    public GameObject SnakePrefab;
    public GameObject PlayerPrefab;
    public GameObject BotPrefab;
    public Transform BotPath;

    [Header("Settings")]
    public int count_food;
    public int count_bot;

    [Header("Game Objects")]
    public Player player;

    [Header("Background")]
    public GameObject background_transform;
    public Sprite background_sprite;
    public int size_game_map;
    public float k_sjatiya_sprite;

    [Header("Game Stat")]
    public bool is_game = false;
    public bool is_pause = false;
    public int stat_max_mass = 0;
    public int stat_eat_mass = 0;
    public int stat_eat_bot = 0;
    public float stat_time_game = 0;
    public int skin_number;
    public int coin_count = 0;
    public string name_player;

    [Header("Additional resources")]
    public List<Sprite> skins_sprite_list;
    public List<Sprite> skins_tail_sprite_list;
    public List<Color> skins_color_list;
    public List<Color> color_list;
    public List<int> cost_skin;

    public int countFoodSnake = 4;

    void Awake()
    {
        Instance = this;


        LoadProgress();
        ui.Init();
        ui.menu.SetActive(true);

        GenerateMap();

        StartCoroutine(crt_showAd());
    }
    public IEnumerator crt_showAd()
    {
        yield return new WaitForSeconds(7);
        // There is a 20% chance of a video ad 7 s after launch.
        if(Random.value <= 0.2f){
            Ads.Instance.ShowAd();   
        }
    }

    void LoadProgress()
    {
        // The "first" key marks that defaults were written: skin 10 is the default look, and ten
        // openSkin flags cover skins 0–9.
        if (!PlayerPrefs.HasKey("first"))
        {
            PlayerPrefs.SetInt("first", 1);
            PlayerPrefs.SetInt("skin", 10);
            PlayerPrefs.SetInt("coin", 0);
            PlayerPrefs.SetString("name", string.Empty);
            for (int i = 0; i < 10; i++)
            {
                PlayerPrefs.SetInt("openSkin" + i, 0);
            }
        }
        skin_number = PlayerPrefs.GetInt("skin");
        coin_count = PlayerPrefs.GetInt("coin");
        name_player = PlayerPrefs.GetString("name");
    }

    public void StartGame()
    {
        stat_max_mass = stat_eat_mass = stat_eat_bot = 0;
        stat_time_game = 0f;
        // Destroy takes effect at the end of the frame, so the old objects still exist while the
        // new ones are spawned below.
        List<Bot> bots = new List<Bot>(FindObjectsOfType<Bot>());
        for (int i = 0, c = bots.Count; i < c; i++)
        {
            Destroy(bots[i].gameObject);
        }
        List<Food> foods = new List<Food>(FindObjectsOfType<Food>());
        for (int i = 0, c = foods.Count; i < c; i++)
        {
            Destroy(foods[i].gameObject);
        }
        List<Player> list = new List<Player>(FindObjectsOfType<Player>());
        for (int i = 0, c = list.Count; i < c; i++)
        {
            Destroy(list[i].gameObject);
        }

        // camera.Init reads player.snake, so it has to run after InitPlayer.
        spawn.InitPlayer();
        camera.Init();
        spawn.Init();

        is_game = true;
        ui.pause.SetActive(false);
        Time.timeScale = 1f;
        ui.VJoystick.GetComponent<VJoystick>().Reset();
    }

    public void EndGame()
    {
        is_game = false;
        ui.lose.SetActive(true);
        // Invoke counts scaled time, so the 2 s delay does not pass while timeScale is 0.
        Invoke("InvokeEndGame", 2f);
    }
    public void EndGameMenu()
    {
        is_game = false;
        InvokeEndGame();
    }

    void InvokeEndGame()
    {
        ui.lose.SetActive(false);
        ui.menu.SetActive(true);
        ui.result.SetActive(true);
        ui.ShowResult();
        Time.timeScale = 1f;
        Ads.Instance.ShowAd();
    }

    void GenerateMap()
    {
        // k is the sprite's width multiplied by 100 and k_sjatiya_sprite, and countSprite is the
        // ceiling of size_game_map / k. For a map of 1000 and a k of 300, that gives 4 tiles per
        // side with pSize 250, and scale_k works out to pSize divided by the sprite width, so each
        // tile spans pSize.
        int k = (int)(background_sprite.bounds.size.x * 100 * k_sjatiya_sprite);
        int countSprite = size_game_map / k + (size_game_map % k == 0 ? 0 : 1);

        // Float division, so 1000 / 3 gives 333.33 and the tiles reach the map's edge.
        float pSize = (float)size_game_map / countSprite;
        float scale_k = (pSize / k) * 100 * k_sjatiya_sprite;

        // A blank GameObject is the template for INSTA. Each clone gets its own SpriteRenderer,
        // and the template is destroyed at the end.
        GameObject helper = new GameObject();

        for (int j = 0; j < countSprite; j++)
        {
            for (int i = 0; i < countSprite; i++)
            {
                // Tile (j, i) is centered at ((j + 0.5)·pSize, y, (i + 0.5)·pSize), so the grid
                // covers 0 to size_game_map on both x and z.
                Vector3 position = (Vector3.forward * (pSize / 2 + i * pSize)) + (Vector3.right * (pSize / 2 + j * pSize))
                    + Vector3.up * background_transform.transform.position.y;

                GameObject po = INSTA(helper, background_transform, position, scale_k, "back" + j + i);

                // Rotating 90° about x lays the sprite flat on the ground plane.
                po.transform.rotation = Quaternion.Euler(Vector3.right * 90);
                po.AddComponent<SpriteRenderer>().sprite = background_sprite;
            }
        }
        Destroy(helper);
    }

    /// <summary>
    /// Position is set in world space after parenting, so the clone lands exactly at the given
    /// point, while scale_k is applied relative to the parent.
    /// </summary>
    public GameObject INSTA(GameObject prefab, GameObject path_ob, Vector3 position, float scale_k, string name_ob)
    {
        GameObject clone = Instantiate(prefab);
        clone.transform.parent = path_ob.transform;
        clone.transform.localScale = Vector3.one * scale_k;
        clone.transform.position = position;
        clone.name = name_ob;
        return clone;
    }

    void Update()
    {
        // Play time adds up only while a game runs and is not paused.
        if (is_game)
        {
            if (!is_pause)
            {
                stat_time_game += Time.deltaTime;
            }
        }
    }
}
