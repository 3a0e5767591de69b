/*
 * Replaces the sibling Text component's content with text_DE when the system language is German.
 */
using UnityEngine;

public class RADTextLoc : MonoBehaviour {
	[Multiline(3)]
	public string text_DE;

	void Start () {
		if (Application.systemLanguage == SystemLanguage.German) {
			GetComponent<UnityEngine.UI.Text>().text = text_DE;
		}
	}
}
