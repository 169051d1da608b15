using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MessageOfTheDay : MonoBehaviour {
    public Text textObject;
    public Text textObjectVersionNumber;

    private Dictionary<string, object> messageOfTheDay;
    private string messageOfTheDayClickedUrl = "http://www.game.example/";
    private Dictionary<string, object> versionInfo;

    private bool alreadyUpdatedFromWeb = false;
    private bool alreadyUpdatedFromLocal = false;
    private bool alreadyUpdatedVersionInfo = false;

    private float timeStart;

    // Local files timeout (in seconds)
    private float timeoutBeforeUsingLocal = 500f / 1000f;

    // Use this for initialization
    void Start() {
        timeStart = Time.time;
        messageOfTheDay = new Dictionary<string, object>();

        string versionNumber = GameConstants.GetVersionNumber();
        textObjectVersionNumber.text = "v" + versionNumber; // ... "v1.0.04"

#if UNITY_STANDALONE_WIN
        StartCoroutine(ResourceLoaderUtils.LoadDictionaryFromJsonLocalTextAssetsOffline("Json/messageoftheday-pc.minigames", delegate (Dictionary<string, object> newMessageOfTheDay) {
            if (!alreadyUpdatedFromWeb) {
                messageOfTheDay = newMessageOfTheDay;
                alreadyUpdatedFromLocal = true;
            }
        }));
#endif

        // The API version is used as suffix for message of the day file, like this: "messageoftheday-1.0.03.json"
        StartCoroutine(ResourceLoaderUtils.LoadDictionaryFromJsonUrl("https://account.game.example/game/messageoftheday-VERSION.json".Replace("VERSION", GameConstants.GetApiVersionNumber()), delegate (Dictionary<string, object> newMessageOfTheDay) {
            messageOfTheDay = newMessageOfTheDay;
        }));

        StartCoroutine(ResourceLoaderUtils.LoadDictionaryFromJsonUrl("https://account.game.example/version.json", delegate (Dictionary<string, object> newVersionInfo) {
            versionInfo = newVersionInfo;
        }));
    }

    // Update is called once per frame
    void Update() {
        if (messageOfTheDay != null && messageOfTheDay.ContainsKey("loaded")) {
            if (!alreadyUpdatedFromWeb) {
                alreadyUpdatedFromWeb = true; // Don't update again
                List<object> list = messageOfTheDay["messageoftheday"] as List<object>;
                string text = " ";
                foreach (var item in list) {
                    text += item + " ";
                }
                textObject.text = text.Trim();
                if (messageOfTheDay.ContainsKey("url")) {
                    messageOfTheDayClickedUrl = messageOfTheDay["url"] as string;
                }
            }
        }
        if (versionInfo != null && versionInfo.ContainsKey("loaded")) {
            if (!alreadyUpdatedVersionInfo) {
                alreadyUpdatedVersionInfo = true;

                string mostRecentVersion = null;
                if (versionInfo.ContainsKey("major")) {
                    string major = versionInfo["major"] as string;
                    string minor = versionInfo["minor"] as string;
                    string patch = versionInfo["patch"] as string;
                    mostRecentVersion = major + "." + minor + "." + patch; // like "2.0.0"
                }
                string versionNumber = GameConstants.GetVersionNumber();
                if (mostRecentVersion != null) {
                    Debug.Log("Most recent client version is: " + mostRecentVersion);
                } else {
                    Debug.Log("Most recent client version is unknown!");
                }

                // Suggest update if needed
                if (textObjectVersionNumber != null) {
                    if (mostRecentVersion != null && mostRecentVersion.CompareTo(versionNumber) != 0) {
                        textObjectVersionNumber.text = "v" + versionNumber + "\n(outdated, click to update!)";
                        textObjectVersionNumber.color = new Color(
                                textObjectVersionNumber.color.r,
                                textObjectVersionNumber.color.g,
                                textObjectVersionNumber.color.b,
                                1f
                            );
                    } else {
                        if (mostRecentVersion != null) {
                            textObjectVersionNumber.text = "v" + versionNumber; // ... "v1.0.07"
                        } else {
                            textObjectVersionNumber.text = "v" + versionNumber; // ... "v1.0.07"
                        }
                    }
                }
            }
        }

        if (!alreadyUpdatedFromWeb && !alreadyUpdatedFromLocal && Time.time > timeStart + timeoutBeforeUsingLocal) {
            textObject.text = "No network?";
        }
    }

    public void GoToHomePage() {
        Application.OpenURL(messageOfTheDayClickedUrl);
    }

    public void GoToVersionUpdatePage() {
        Application.OpenURL("http://www.game.example/download/");
    }
}
