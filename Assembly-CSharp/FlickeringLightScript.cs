/*
 * Toggles the Light whenever the timer runs out. It stays on for 0 to 2.5 seconds and off for 0 to
 * 0.2 seconds, and the first toggle comes after 1 second.
 */
using UnityEngine;

public class FlickeringLightScript : MonoBehaviour
{
    Light flickerLight;

    float timer = 1;

    void Start() {
        flickerLight = GetComponent<Light>();
    }

    void Update() {
        timer -= Time.deltaTime;

        if (timer < 0) {
            flickerLight.enabled = !flickerLight.enabled;
            if (flickerLight.enabled) {
                timer = Random.Range(0f, 50f) / 20f;
            } else {
                timer = Random.Range(0f, 10f) / 50f;
            }
        }
    }


}
