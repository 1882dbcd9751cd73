/*
 * Pulses the object's scale: t grows by 4 radians per second, and sin(t) * 0.25 + 1 gives a size
 * from 0.75 to 1.25, applied on every second frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class ZoomOutIn : MonoBehaviour {
	public float scaleStart;
	public float scaleEnd;
	private float t = 0;
	private float size;
	float time = 0.5f;
	float speed = 4;

	void OnEnable () {
	}

	void Update () {
		t += Time.deltaTime*speed;
		size = Mathf.Sin(t)*0.25f+1;

		if (Time.frameCount % 2 == 0) {
			transform.localScale = new Vector3 (size, size, size);
		}
	}

	IEnumerator start(){
		while (true) {
			transform.DOScale (scaleEnd, time);
			yield return new WaitForSeconds (time);
			transform.DOScale (scaleStart, time);
			yield return new WaitForSeconds (time);
		}
	}
}
