/*
 * Forces the final church level's red world light and dark red ambient light every frame,
 * overriding whatever colours another level set.
 */
using UnityEngine;

public class ChurchFinalScript : MonoBehaviour
{

	public Light worldLight;


	void Start()
    {

	}

	void Update()
    {
        worldLight.color = new Color(1f, 50f / 255f, 40f / 255f);
        RenderSettings.ambientLight = new Color(150f / 255f, 30f / 255f, 25f / 255f);
    }

}
