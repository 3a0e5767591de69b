/*
 * Moves the camera each frame in one of two modes around the player. ChunkMiddle eases toward a
 * point 10 units from the player, in the direction of the centre of the 60-unit grid cell the
 * player stands in. Follow trails behind the player and pulls in closer when geometry blocks the
 * view.
 */
using UnityEngine;

public class CameraScript : MonoBehaviour {

	public static CameraScript current;

	public CameraPositioningMode mode;
	public Transform compass;

	private Vector3 followPosition;

	void Awake () {
		current = this;
	}

	void Start () {
		current = this;

		Vector3 newPos = PlayerScript.current.transform.position;
		// Starts 17 units up and 70 units behind the player's facing.
		newPos.y = 17;
		newPos -= PlayerScript.current.transform.forward*70;

		transform.position = newPos;
		followPosition = newPos;
	}

	public void setPosition(Vector3 p){
		transform.position = p;
		followPosition = p;
	}

	void Update () {

		// fix position rotation 
		if(mode==CameraPositioningMode.ChunkMiddle){
			Vector3 gridPos = transform.position;
			// Centre of the player's 60-unit cell: for x = 75, floor(1.25) * 60 + 30 = 90.
			gridPos.x = Mathf.Floor(PlayerScript.current.transform.position.x/60)*60 + 30;
			gridPos.z = Mathf.Floor(PlayerScript.current.transform.position.z/60)*60 + 30;
			gridPos.y = PlayerScript.current.transform.position.y;

			gridPos = PlayerScript.current.transform.position + Vector3.Normalize(gridPos-PlayerScript.current.transform.position)*10;

			gridPos.y = 7;

			// Covers deltaTime of the remaining gap each frame, slowing as it nears the goal.
			transform.position += (gridPos-transform.position)*Time.deltaTime;
			transform.LookAt(PlayerScript.current.transform.position + Vector3.up, Vector3.up);
		}
		// follow position
		else if(mode==CameraPositioningMode.Follow){
			Vector3 targetPos = PlayerScript.current.transform.position;
			targetPos.y = 7;

			Vector3 currPos = followPosition;
			currPos.y = 7;

			Vector3 diff = currPos - targetPos;

			// Both points are set to y = 7, so this keeps followPosition at least 3 units from the
			// player horizontally.
			if(diff.magnitude<3){
				float s = 3-diff.magnitude;
				followPosition += Vector3.Normalize(diff)*s;
			}

			targetPos -= PlayerScript.current.transform.forward*7;

			followPosition += (targetPos-followPosition)*Time.deltaTime*0.5f;
	
			float maxMag = Vector3.Distance(followPosition, PlayerScript.current.transform.position + Vector3.up);
			Ray ray = new Ray(PlayerScript.current.transform.position + Vector3.up,Vector3.Normalize(followPosition-(PlayerScript.current.transform.position+Vector3.up)));

			RaycastHit hit;
			// Casting from one unit above the player toward followPosition, a hit on the Default
			// layer puts the camera 0.2 units short of the hit point, with its height clamped to
			// the range 2 to 7.
			if(Physics.Raycast(ray, out hit, maxMag, LayerMask.GetMask("Default"))){
				targetPos = ray.origin + (hit.distance-0.2f)*ray.direction;
				targetPos.y = Mathf.Clamp(targetPos.y,2,7);
				transform.position = targetPos;
			}else{
				transform.position = followPosition;
			}
			transform.LookAt(PlayerScript.current.transform.position + Vector3.up, Vector3.up);
		}

		compass.rotation = Quaternion.Euler(0, 180, 0);
	}
}
