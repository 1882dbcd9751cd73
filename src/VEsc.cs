/*
 * Handles the Escape key: it closes the most recently opened tracked popup, otherwise shows
 * pauseObj, or loads nameSceneBack when no pause object is set.
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniRx.Triggers;

public class VEsc : MonoBehaviour {

	public List<GameObject> gameObjectList;
	public List<GameObject> gameObjectListActive;
	public string nameSceneBack;
	public GameObject pauseObj;

	void Awake(){
		// Seeds the active list with objects already shown, then keeps it in activation order
		// through enable and disable events.
		for (int i = 0; i < gameObjectList.Count; i++) {
			// Each subscription captures its own copy of the index.
			int ii = i;
			if (gameObjectList [i].activeSelf) {
				gameObjectListActive.Add (gameObjectList [i]);
			}
			gameObjectList [ii].OnEnableAsObservable().Subscribe(_=>{
				gameObjectListActive.Add(gameObjectList[ii]);
			});

			gameObjectList [ii].OnDisableAsObservable().Subscribe(_=>{
				gameObjectListActive.Remove(gameObjectList[ii]);
			});
		}
	}

	void closePopUp(){
		// Hiding the last entry fires its OnDisable subscription, which removes it from the list.
		gameObjectListActive [gameObjectListActive.Count - 1].SetActive (false);
	}

	void Update () {
		if (Input.GetKeyDown (KeyCode.Escape)) {
			if (gameObjectListActive.Count == 0 && nameSceneBack != string.Empty) {
				if (pauseObj != null) {
					this.pauseObj.SetActive (true);
				} else {
					Application.LoadLevel (nameSceneBack);
				}
			} else if (gameObjectListActive.Count > 0) {
				closePopUp ();
			} else if (nameSceneBack == string.Empty){
				print ("Quit App");
			}	
		}
	}
}
