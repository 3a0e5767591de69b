/*
 * Each time the panel is enabled, its Y and Z scale restart at 0.1 and grow to 1, while X stays at
 * 1.
 */
using UnityEngine;

public class UIPanelPop : MonoBehaviour {
	
	private RectTransform rect;
	private float scale;
	public int speed=3;


	void Start () {
		rect = GetComponent<RectTransform>();
		scale = 0.1f;
		rect.localScale = new Vector3(1, scale, scale);
	}

	void OnEnable() {
		if(rect == null) {
			rect = GetComponent<RectTransform>();
		}
		scale = 0.1f;
		if(rect != null) {
			rect.localScale = new Vector3(1, scale, scale);
		}
	}
	
	void Update () {
		// Unscaled time keeps the growth running when Time.timeScale is zero; at speed 3 the scale
		// goes from 0.1 to 1 in 0.3 seconds.
		scale = Mathf.Clamp(scale + Time.unscaledDeltaTime*speed, 0.1f, 1.0f);
		rect.localScale = new Vector3(1, scale, scale);
	}
}
