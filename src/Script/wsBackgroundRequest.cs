/*
 * Sends a one-off GET in the background and discards the reply. The object survives scene loads,
 * waits for the download plus one second, then disposes the request and destroys itself.
 */
using System.Collections;
using UnityEngine;

public class wsBackgroundRequest : MonoBehaviour
{
    public string URL;

    void Start()
    {
        // Objects made by Create have an empty URL here, so their request is not sent twice.
        PerformRequest(URL);
    }

    private void PerformRequest(string url)
    {
        if (!string.IsNullOrEmpty(url))
        {
            DontDestroyOnLoad(gameObject);

            StartCoroutine(DoRequest(url));
        }
    }

    private IEnumerator DoRequest(string url)
    {
        var w = new WWW(url);

        yield return w;

        yield return new WaitForSeconds(1.0f);

        w.Dispose();

        Destroy(gameObject);
    }

    public static wsBackgroundRequest Create(string url)
    {
        var go = new GameObject("BackgroundRequest", typeof (wsBackgroundRequest));

        var objBackground = go.GetComponent<wsBackgroundRequest>();

        objBackground.PerformRequest(url);

        return objBackground;
    }
}
