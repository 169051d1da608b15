/*
 * Each public method passes one fixed web address to Application.OpenURL; nothing is checked or
 * returned.
 */
using UnityEngine;

public class WebLinkScript : MonoBehaviour
{
    public void GoToFacebookPage()
    {
        Application.OpenURL("https://facebook.com/examplegamepage");
    }

    public void GoToTwitterPage()
    {
        Application.OpenURL("https://twitter.com/examplegamepage");
    }

    public void GoToDownloadPage()
    {
        Application.OpenURL("http://www.gamesite.example");
    }
}
