/*
 * Keeps itself alive across scene loads and, in Start, reads the Android default locale's language
 * code, maps it to an index, and stores the chosen code in PlayerPrefs under "language". It then
 * loads the Wordings/textes_ text asset for that code and parses it as XML. GetWording reads that
 * parsed document, so it only works after Start has run.
 */
using UnityEngine;
using System.Xml;

public class CLanguageManager : MonoBehaviour {
	private XmlDocument theXMLDocument = new XmlDocument();
	private TextAsset theConfigFile;
	[SerializeField]
	private int _iIndex = -1;
	
	private void Awake() {
		DontDestroyOnLoad(this);
	}
	
	// Use this for initialization
	void Start () {
		AndroidJavaClass jcLocale = new AndroidJavaClass("java/util/Locale");
		AndroidJavaObject joDefaultLocale = jcLocale.CallStatic<AndroidJavaObject>("getDefault");
		string locale = joDefaultLocale.Call<string>("getLanguage");

		switch (locale) {
			case "fr":
				PlayerPrefs.SetString ("language", "fr");
				_iIndex = 0;
				break;
			case "en":
				PlayerPrefs.SetString ("language", "en");
				_iIndex = 1;
				break;
			case "de":
				PlayerPrefs.SetString ("language", "de");
				_iIndex = 2;
				break;
			case "es":
				PlayerPrefs.SetString ("language", "es");
				_iIndex = 3;
				break;
			case "it":
				PlayerPrefs.SetString ("language", "it");
				_iIndex = 4;
				break;
			// Any other language, such as "pt", is stored as "en" with index 1.
			default:
				PlayerPrefs.SetString ("language", "en");
				_iIndex = 1;
				break;
		}

		theConfigFile = Resources.Load("Wordings/textes_" + PlayerPrefs.GetString("language"), typeof( TextAsset )) as TextAsset;
		
		// French is loaded only when the file for the stored code is missing; the index and the
		// stored code are left as set above.
		if (theConfigFile == null) {
			theConfigFile = Resources.Load("Wordings/textes_fr", typeof( TextAsset )) as TextAsset;
		}
		
		theXMLDocument.LoadXml(theConfigFile.text);
	}
	
	public int GetLanguageIndex() {
		return _iIndex;
	}

	public string GetWording(string wordingKey) {

		// The key is used as an XPath element name, so the first element of that name at any depth
		// is returned; a key missing from the file is returned as it is.
		XmlNode node = theXMLDocument.SelectSingleNode("descendant::" + wordingKey);
		
		return node != null ? node.InnerText : wordingKey;
	}
}
