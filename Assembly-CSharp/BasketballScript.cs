/*
 * Flies a projectile in a straight line at 15 units per second toward a point one unit above its
 * target, hitting it within one unit or vanishing after one second.
 */
using UnityEngine;

public class BasketballScript : MonoBehaviour {

	IPlayer target;
	Vector3 direction;
	float age = 0;
	float damage;

	public void Setup(Vector3 ballpos, IPlayer targetPlayer, float balldamage)
	{
		damage = balldamage;
		target = targetPlayer;
		transform.position = ballpos;
		// The aim is fixed here, so later movement by the target does not steer the ball.
		direction = Vector3.Normalize (target.getPosition () + Vector3.up - ballpos);
	}

	void Update () {
		age += Time.deltaTime;

		if (age > 1f) {
			Destroy (gameObject);
		} else {
			transform.position += direction * Time.deltaTime * 15f;
			if (target != null) {
				if (Vector3.Distance (target.getPosition () + Vector3.up, transform.position) < 1f) {
					target.hit (damage, false);
					Destroy (gameObject);
				}
			}
		}
	
	}



}
