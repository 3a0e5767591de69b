/*
 * Pulses the object's scale between 0.15 and 0.45 along a sine of the time since the level loaded.
 */
using UnityEngine;

public class GateMarkerScript : MonoBehaviour
{

	void Update()
    {
        float size = (2 + Mathf.Sin(Time.timeSinceLevelLoad)) * 0.15f;
        transform.localScale = new Vector3(size, size, size);
    }

}
