/*
 * Replaces the Text component's content with text_DE when the system language is German.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextLocalizer : MonoBehaviour
{
    [Multiline(3)]
    public string text_DE;

    private void Start()
    {
        if (Application.systemLanguage == SystemLanguage.German)
            GetComponent<Text>().text = text_DE;
    }
}
