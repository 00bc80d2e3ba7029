/*
 * Sends HTTP requests with the legacy WWW class and reports their outcome through callbacks run by
 * a coroutine on this component. A successful response body is stored in Result for the onComplete
 * callback to read. A failed one is parsed as a JSON error and mapped to an UnlockDesktop result
 * for onError.
 */
using System;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class ConnectWebData : MonoBehaviour {
    /// <summary>
    /// Overwritten by each successful request, so with several requests in flight onComplete reads
    /// whichever body arrived last.
    /// </summary>
    public String Result;
    #region support_methods
    /// <summary>
    /// The token goes into the Authorization header unchanged, so any scheme prefix must already be
    /// part of it; a null body makes this a GET.
    /// </summary>
    public WWW GET(string url, string token, System.Action onComplete, System.Action<UnlockDesktop.LoadUserFromWebResult> onError)
    {
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Authorization", token);

         WWW www = new WWW(url,null,headers);

        StartCoroutine(WaitForRequest(www, onComplete, onError));
        return www;
    }

    public WWW POST(string url, Dictionary<string, string> post, System.Action onComplete, System.Action<UnlockDesktop.LoadUserFromWebResult> onError) {
        WWWForm form = new WWWForm();
        foreach (KeyValuePair<string, string> post_arg in post)
        {
            form.AddField(post_arg.Key, post_arg.Value);
        }

        WWW www = new WWW(url, form);

        StartCoroutine(WaitForRequest(www, onComplete, onError));
        return www;
    }

    /// <summary>
    /// Sends the form body with the form's own headers plus Authorization.
    /// </summary>
    public WWW POST(string url, string token, Dictionary<string, string> post, System.Action onComplete, System.Action<UnlockDesktop.LoadUserFromWebResult> onError)
    {
        WWWForm form = new WWWForm();
        Dictionary<string, string> headers = form.headers;
        headers.Add("Authorization", token);
        foreach (KeyValuePair<string, string> post_arg in post)
        {
            form.AddField(post_arg.Key, post_arg.Value);
        }

        WWW www = new WWW(url, form.data, headers);

        StartCoroutine(WaitForRequest(www, onComplete, onError));
        return www;
    }

    /// <summary>
    /// Waits for the request, then calls the matching callback if it is set; any non-empty error
    /// text counts as failure.
    /// </summary>
    private IEnumerator WaitForRequest(WWW www, System.Action onComplete, System.Action<UnlockDesktop.LoadUserFromWebResult> onError)
    {
        yield return www;


        // check for errors
        if (string.IsNullOrEmpty(www.error))
        {
            Result = www.text;
            if (onComplete != null)
                onComplete();
           
        }
        else {
            Debug.Log(www.error);

            if (onError != null)
            {
                SolarApiError error = null;
                // A body that is not valid JSON throws ArgumentException and leaves error null, so
                // the failure counts as a connection error.
                try
                {
                    error = JsonUtility.FromJson<SolarApiError>(www.text);
                }
                catch (ArgumentException)
                {
                }

                switch (error != null ? error.error : null)
                {
                    // Both user_not_found and invalid_grant are reported as UserNotFound; any
                    // other or missing error code becomes ConnectionError.
                    case "user_not_found":
                        onError(UnlockDesktop.LoadUserFromWebResult.UserNotFound);
                        break;
                    case "invalid_grant":
                        onError(UnlockDesktop.LoadUserFromWebResult.UserNotFound);
                        break;
                    default:
                        onError(UnlockDesktop.LoadUserFromWebResult.ConnectionError);
                        break;
                }
            }
        }
    }
    #endregion

    #region private_classes

    class SolarApiError
    {
        public string error;
        public string error_description;
    }
    #endregion
}
