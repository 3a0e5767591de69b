/*
 * While the left mouse button is held, aims at target and orbits it about world up by horizontal
 * mouse motion times speed.
 */
using UnityEngine; 

[System.Serializable]
public class lookatobj : MonoBehaviour
{

	public float speed = 5;
	public Transform target; 

	public void Update ()
	{
		if (Input.GetMouseButton (0)) {
                            transform.LookAt(target);
                            transform.RotateAround(target.position , new Vector3(0, 1, 0), Input.GetAxis("Mouse X")*speed); 
                        } 
        
	}
}
