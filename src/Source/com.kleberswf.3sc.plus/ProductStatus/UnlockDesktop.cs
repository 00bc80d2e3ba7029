/*
 * A desktop unlock singleton. LogInAndVerifyPurchase POSTs the user's credentials through
 * ConnectWebData to get a token. It then GETs a purchase check authorized by that token, and a
 * "true" reply marks the status unlocked and saves it to the base class's status file. The
 * caller's callback is kept in onLoadResult so the chained success handlers can report the
 * outcome. A nested Trial class times a limited trial run.
 */
using System;
using System.Collections.Generic;
using DrariFen;
using UnityEngine;
using UnityEngine.Networking;

[com.kleberswf.lib.core.Prefab("UnlockDesktop", true)]
[RequireComponent(typeof(ConnectWebData))]
public class UnlockDesktop : UnlockMobileGeneric<UnlockDesktop, UnlockDesktop.UnlockDesktopStatus>
{
    /// <summary>
    /// Holds the caller's callback between the two requests; a new login call replaces it.
    /// </summary>
    private Action<LoadUserFromWebResult> onLoadResult;
    public Trial trial = new Trial();

    private class Token
    {
        public string access_token;
        public string token_type;
    }

    [Serializable]
    public class UnlockDesktopStatus : GenericStatus
    {
        public bool unlocked;
        public string name = "";
    }

    public enum LoadUserFromWebResult
    {
        CustomError,
        ConnectionError,
        UserNotFound,
        UserNotUnlocked,
        UserUnlocked
    }

    /// <summary>
    /// Each Start adds to count and restarts the timer. The first trial lasts 59 seconds and every
    /// later one lasts 30.
    /// </summary>
    public class Trial
    {
        public int count;
        public bool running;
        public float timeStart = -1;

        public void Start()
        {
            count++;
            running = true;
            timeStart = Time.time;
        }

        public bool CheckTrialFinished()
        {
            if (!running)
                return false;

            if (GetTimeRemaining() <= 0)
                return true;

            return false;
        }

        public float GetTimeRemaining()
        {
            // NaN while not running, which makes CheckTrialFinished return false.
            if (!running)
                return float.NaN;

            // For a second trial started at Time.time 100, this is 130 - Time.time, so it reaches
            // 0 at 130.
            return timeStart + (count <= 1 ? 59 : 30) - Time.time;
        }
    }

    public override int GetVersion()
    {
        return 0;
    }

    public override string GetFilePath()
    {
        return Application.persistentDataPath + "/dku.dat";
    }

    private ConnectWebData connectWebData
    {
        get { return GetComponent<ConnectWebData>(); }
    }

    protected override void InitOnce()
    {
    }

    public void LogInAndVerifyPurchase(string _userName, string _password, Action<LoadUserFromWebResult> _onLoadResult)
    {
        // Already unlocked: the callback gets UserUnlocked right away and no request is sent.
        if (status.unlocked)
        {
            if (_onLoadResult != null)
                _onLoadResult(LoadUserFromWebResult.UserUnlocked);
            return;
        }

        // The name is stored before the server answers, and Lock clears it again.
        status.name = _userName;
        onLoadResult = _onLoadResult;

        Dictionary<string, string> _formData = new Dictionary<string, string>();
        _formData.Add("grant_type", "password");
        _formData.Add("username", _userName);
        _formData.Add("password", _password);

        connectWebData.POST("https://api.planetarium-account.example/token", _formData, LoginSuccessful, _onLoadResult);
    }

    void LoginSuccessful()
    {
        // The token JSON's token_type and access_token are joined with a space to form the
        // authorization value for the next request.
        Token _token = JsonUtility.FromJson<Token>(connectWebData.Result);

        connectWebData.GET("https://api.planetarium-account.example/api/Purchases?productCode=SSA",
            _token.token_type + " " + _token.access_token, VerifyPurchaseDone, onLoadResult);
    }

    void VerifyPurchaseDone()
    {
        bool _result = false;
        // The reply must parse as a bool. Anything else is reported as ConnectionError.
        if (bool.TryParse(connectWebData.Result, out _result))
        {
            if (_result)
            {
                Unlock();

                if (onLoadResult != null)
                    onLoadResult(LoadUserFromWebResult.UserUnlocked);
            }
            else
            {
                if (onLoadResult != null)
                    onLoadResult(LoadUserFromWebResult.UserNotUnlocked);
            }
        }
        else
        {
            if (onLoadResult != null)
                onLoadResult(LoadUserFromWebResult.ConnectionError);
        }
    }

    /// <summary>
    /// Loads the status if none is held, does nothing when already unlocked, and otherwise saves
    /// and notifies onStatus.
    /// </summary>
    public void Unlock()
    {
        if (status == null)
            status = LoadStatusFileAsClass();

        if (status.unlocked)
            return;

        status.unlocked = true;

        SaveStatusFile();

        if (onStatus != null)
            onStatus();
    }

    /// <summary>
    /// Unlike Unlock, this always saves and notifies, even when already locked.
    /// </summary>
    public void Lock()
    {
        if (status == null)
            status = LoadStatusFileAsClass();

        status.name = "";
        status.unlocked = false;

        SaveStatusFile();

        if (onStatus != null)
            onStatus();
    }

    public override void ClearActions()
    {
        base.ClearActions();

        onLoadResult = null;
    }

}
