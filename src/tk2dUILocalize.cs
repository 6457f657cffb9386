/*
 * Fetches the translated text for Key via Localization.Localize on Start or on a Localize call,
 * optionally changes its case, and writes it to this GameObject's tk2dTextMesh.
 */
using UnityEngine;

public class tk2dUILocalize : MonoBehaviour {
    public string Key;
    public bool ToUpperCase = false;
    public bool ToLowerCase = false;

	// Use this for initialization
	void Start () {
		Localize();
	}

    public void Localize() {
        string localizedString = Localization.Localize(Key);
        // When both case flags are set, upper case wins and ToLowerCase is ignored.
        if (ToUpperCase) {
            localizedString = localizedString.ToUpper();
        } else if (ToLowerCase) {
            localizedString = localizedString.ToLower();
        }
        gameObject.GetComponent<tk2dTextMesh>().text = localizedString;
    }
}
