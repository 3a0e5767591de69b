/*
 * A floating label rises 1.5 units per second, faces the camera, and fades its alpha from 1 to 0
 * over one second before destroying itself. Show instantiates the prefab and sets text and colour
 * straight away, before the new object's Start runs. Start then copies the text into the TextMesh.
 */
using UnityEngine;

public class FlyingTextScript : MonoBehaviour
{

    public string text;
    public Color color;

    TextMesh textMesh;
    float timer = 1f;

    void Start() {
        textMesh = GetComponent<TextMesh>();
        textMesh.text = text;
    }
	void Update()
    {
        // Alpha equals the remaining timer, so the fade is linear.
        textMesh.color = new Color(color.r, color.g, color.b, timer);

        transform.position += Vector3.up * Time.deltaTime * 1.5f;
        transform.LookAt(CameraScript.current.transform);

        timer -= Time.deltaTime;
        if (timer <= 0) {
            Destroy(gameObject);
        }
    }

    public static void Show(string text, Color color, Vector3 position) {
        GameObject ft = Instantiate(Prefabs.current.flyingText, position, Quaternion.identity);
        FlyingTextScript ftScript = ft.GetComponent<FlyingTextScript>();
        ftScript.color = color;
        ftScript.text = text;
    }
}
