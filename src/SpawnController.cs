/*
 * Creates the pooled food, the bots and the player for a round, and keeps food topped up. Init
 * reads main.player's snake head, which InitPlayer sets, so the player must exist before Init
 * runs. Init fills food_list and bot_list, then starts a coroutine that every five seconds
 * reactivates inactive food until count_food pieces are active again. RespawnFoodSnake adds extra
 * food around a point, and that food is destroyed once eaten rather than reused.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SpawnController : MonoBehaviour {
	MainController main;
	public Transform food_transform;
	public List<Food> food_list;
	public List<Bot> bot_list;
	public GameObject food_prefab;

	public void Init() {
		main = MainController.Instance;

		food_list = new List<Food> ();
		bot_list = new List<Bot> ();
		// These pieces stay in food_list for the session; crt_respawnFood brings them back by
		// setting Active, not by instantiating again.
		for (int i = 0; i < MainController.Instance.count_food; i++) {
			GameObject food = Instantiate (food_prefab);
			food.transform.parent = food_transform;
			food.name = "food";

			Food food1 = food.GetComponent<Food> ();
			food_list.Add (food1);
			food1.Active = true;
		}


		for (int i = 0; i < MainController.Instance.count_bot; i++) {
			GameObject bot = Instantiate (main.BotPrefab);
			bot.transform.parent = main.BotPath;

			// Random spot in the square from 0 to size_game_map on x and z, at height 1; with size
			// 100, x and z fall in [0, 100).
			bot.transform.position = new Vector3 (Random.value * MainController.Instance.size_game_map, 1, Random.value * MainController.Instance.size_game_map);

			// A bot landing within 10 units of the player's head gets one new random position.
			if (Vector3.Distance (bot.transform.position, main.player.snake.HeadTrans.position) < 10) {
				bot.transform.position = new Vector3 (Random.value * main.size_game_map, 1, Random.value * main.size_game_map);
			}

			bot.transform.localScale = Vector3.one;
			bot.name = "bot_" + i;
			Bot b = bot.GetComponent<Bot> ();
			bot_list.Add (b);
			b.Init (i);
		}

		StartCoroutine (crt_respawnFood ());
	}


	public void RespawnFoodSnake(Vector3 pos, int countFood){

		// The count comes from countFoodSnake, while countFood sets each piece's value and size:
		// countFood 20 gives scale 0.4 + 0.2 = 0.6.
		for (int i = 0; i < MainController.Instance.countFoodSnake; i++) {
			GameObject food = Instantiate (food_prefab);
			food.transform.parent = food_transform;

			food.transform.localScale = Vector3.one*0.4f + Vector3.one*countFood/100f;
			food.name = "food";

			// Scattered up to 1 unit on x and z and up to 5 units above pos.
			food.transform.position = pos + new Vector3 (Random.Range (-1f, 1f), Random.Range (0f, 5f), Random.Range (-1f, 1f));

			Food food1 = food.GetComponent<Food> ();
			food_list.Add (food1);
			food1.CountFood = countFood;
			food1.isDestroyAfterEated = true;
			food1.Active = true;
		}
		}

	public void InitPlayer(){
		main = MainController.Instance;
		GameObject player = Instantiate (main.PlayerPrefab);
		player.name = "Player";
		Player p = player.GetComponent<Player> ();
		main.player = p;
		// Keeps the player within the middle 80% of the map on each axis, e.g. 10 to 90 for size
		// 100.
		player.transform.position = new Vector3 (Random.Range (0.1f,0.9f) * MainController.Instance.size_game_map, 1, Random.Range (0.1f,0.9f)* MainController.Instance.size_game_map);
		p.Init ();
	}

	IEnumerator crt_respawnFood(){
		while (true) {
			yield return new WaitForSeconds (5);
			// Tops up by the shortfall: with count_food 300 and 280 active, the first 20 inactive
			// pieces are reactivated.
			int current_count_food =food_list.Count(x=>x.Active);
			List<Food> f_list = food_list.FindAll (x => !x.Active);
			for (int i = 0; i < MainController.Instance.count_food - current_count_food; i++) {
				f_list[i].Active = true;
			}
		}
	}
}
