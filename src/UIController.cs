/*
 * Drives the menu, skin shop, result and game screens, reading and writing shared values on
 * MainController.Instance and saving coins, unlocked skins, chosen skin and name in PlayerPrefs.
 * Init caches main, so it must run before the other handlers. In the shop, a slot whose "openSkin"
 * key is 0 shows its price with a coin icon, an unlocked slot shows "Apply", and the chosen one
 * shows "Cancel". Buying without enough coins falls through to AddCoin, which grants 100 coins
 * only when Ads.Instance.ShowRewAd returns true.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIController : MonoBehaviour {
	MainController main;
	[Header ("Screens")]
	public GameObject menu;
	public GameObject VJoystick;
	public GameObject result;
	public GameObject skins;
	public GameObject lose;

	[Header ("Main screen")]
	public Text coin_main_text;
	public Image skin_selected_image;
	public InputField input_field_name;

	[Header ("Result")]
	public Text max_mass;
	public Text sum_mass;
	public Text eat_bot;
	public Text time_game;

	[Header ("Skins")]
	public List<RectTransform> skin_blank_list;
	public Text coin_skin_text;

	[Header ("Game Screen")]
	public GameObject pause;
	public Text score_text;


	public void Init(){
		main = MainController.Instance;
		input_field_name.text = main.name_player;
		skin_selected_image.sprite = main.skins_sprite_list [main.skin_number];
		ShowPrefsSettings ();
	}

	public void ShowSkins(){
		skins.SetActive (true);

		// Only the first three entries of skin_blank_list, skins_sprite_list and cost_skin are
		// used by the shop.
		for (int i = 0; i < 3; i++) {
			skin_blank_list [i].Find ("i_skin").GetComponent <Image> ().sprite = main.skins_sprite_list [i];
			if (PlayerPrefs.GetInt ("openSkin" + i) == 0) {
				skin_blank_list [i].Find ("b_button/t_text").GetComponent<Text> ().text = "" + main.cost_skin [i];
				skin_blank_list [i].Find ("b_button/i_coin").GetComponent<Image> ().enabled = true;
				// With ignoreLayout false the coin icon takes space in the button's layout;
				// setting it true removes that space so the text gets the room.
				skin_blank_list [i].Find ("b_button/i_coin").GetComponent<LayoutElement>().ignoreLayout = false;
			} else {
				skin_blank_list [i].Find ("b_button/t_text").GetComponent<Text> ().text = "Apply";
				skin_blank_list [i].Find ("b_button/i_coin").GetComponent<Image> ().enabled = false;
				skin_blank_list [i].Find ("b_button/i_coin").GetComponent<LayoutElement>().ignoreLayout = true;
				if (i == main.skin_number) {
					skin_blank_list [i].Find ("b_button/t_text").GetComponent<Text> ().text = "Cancel";
				}
			}
		}
	}



	/// <summary>
	/// n is the slot index; the unlock branch spends coins, saves the unlock flag and coin total
	/// together, then selects the skin.
	/// </summary>
	public void ButtonSelectSkin(int n){
		if (PlayerPrefs.GetInt ("openSkin" + n) == 0) {
			if (main.coin_count >= main.cost_skin [n]) {
				main.coin_count -= main.cost_skin [n];
				PlayerPrefs.SetInt ("openSkin" + n, 1);
				PlayerPrefs.SetInt ("coin", main.coin_count);
				skin_blank_list [n].Find ("b_button/i_coin").GetComponent<Image> ().enabled = false;
				skin_blank_list [n].Find ("b_button/i_coin").GetComponent<LayoutElement>().ignoreLayout = true;
				skin_blank_list [n].Find ("b_button/t_text").GetComponent<Text> ().text = "Cancel";
				SelectSkin (n);
			} else {
				AddCoin ();
			}
			// Refreshes both coin labels whether the purchase succeeded or the ad path ran.
			ShowPrefsSettings ();
		} else {
			SelectSkin (n);
		}
	}

	void SelectSkin(int n){
		// Every unlocked slot is reset to "Apply" first, so only the slot chosen below ends up
		// showing "Cancel".
		for (int i = 0; i < 3; i++) {
			if (PlayerPrefs.GetInt ("openSkin" + i) == 1) {
				skin_blank_list [i].Find ("b_button/t_text").GetComponent<Text> ().text = "Apply";
				skin_blank_list [i].Find ("b_button/i_coin").GetComponent<Image> ().enabled = false;
				skin_blank_list [i].Find ("b_button/i_coin").GetComponent<LayoutElement>().ignoreLayout = true;
			}
		}

		if (main.skin_number != n) {
			skin_blank_list [n].Find ("b_button/t_text").GetComponent<Text> ().text = "Cancel";
			main.skin_number = n;
			PlayerPrefs.SetInt ("skin", n);
			skin_selected_image.sprite = main.skins_sprite_list [n];
		} else {
			// Tapping the already chosen skin deselects it: skin_number becomes 10 and the sprite
			// at index 10 is shown, so skins_sprite_list needs at least 11 entries.
			main.skin_number = 10;
			PlayerPrefs.SetInt ("skin", 10);
			skin_selected_image.sprite = main.skins_sprite_list [10];
		}
	}
		




	public void AddCoin(){
		if (Ads.Instance.ShowRewAd ()) {
			main.coin_count += 100;
			PlayerPrefs.SetInt ("coin", main.coin_count);
			ShowPrefsSettings ();
		}
	}

	public void BackSkin(){
		skins.SetActive (false);
	}
		

	public void ShowResult(){
		result.SetActive (true);
		max_mass.text = main.stat_max_mass.ToString ();
		sum_mass.text = main.stat_eat_mass.ToString ();
		eat_bot.text = main.stat_eat_bot.ToString ();
		TimeSpan t  = TimeSpan.FromSeconds( main.stat_time_game );
		// Whole minutes and seconds are shown. For example, 3725 s shows as "62:05".
		time_game.text = string.Format("{0:D2}:{1:D2}", (int)t.TotalMinutes,t.Seconds);
	}

	public void ShowPrefsSettings(){
		coin_main_text.text = "" + main.coin_count;
		coin_skin_text.text = "" + main.coin_count;
	}

	public void EnterName(){
		// Only saves the name to PlayerPrefs; main.name_player is not changed here.
		PlayerPrefs.SetString ("name", input_field_name.text);
	}

	/// <summary>
	/// Hides the pause panel, ends the game back to the menu, then starts crt_showAd on main.
	/// </summary>
	public void ButtonMenu(){
		main.ui.pause.SetActive (false);
		main.EndGameMenu ();
		main.StartCoroutine (main.crt_showAd ());
	}

	public void PlayButton(){
		// The menu is hidden before StartGame runs.
		menu.SetActive (false);
		main.StartGame ();
	}
}
