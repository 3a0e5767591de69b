/*
 * Each frame that key 1, 2 or 3 is held, cross-fades every object in monsters to the idle, walk or
 * attack clip.
 */
using UnityEngine;

[System.Serializable]
public class ani_play : MonoBehaviour
{

	public GameObject[] monsters;

	public void Start ()
	{
	}

	public void Update ()
	{
		if (Input.GetKey ("1")) {
			// Each entry needs an Animation component.
			for (int i = 0; i < monsters.Length; i++) monsters [i].GetComponent<Animation> ().CrossFade ("idle");
		}

		if (Input.GetKey ("2")) {
			for (int i = 0; i < monsters.Length; i++) monsters [i].GetComponent<Animation> ().CrossFade ("walk");
		}

		if (Input.GetKey ("3")) {
			for (int i = 0; i < monsters.Length; i++) monsters [i].GetComponent<Animation> ().CrossFade ("attack");
		}
	}
}
