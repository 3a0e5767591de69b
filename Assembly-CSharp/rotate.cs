/*
 * Spins the object about world up, speed degrees per second.
 */
using UnityEngine; 

[System.Serializable]
public class rotate : MonoBehaviour { 

	public int speed;

	public void Start ()
	{
	}

	public void Update ()
	{
		transform.RotateAround (transform.position, Vector3.up, speed * Time.deltaTime);
	}
}
