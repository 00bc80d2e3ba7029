using System;
using System.Collections;
using com.kleberswf.lib.core;
using UnityEngine;
using UnityEngine.Networking;

// Asks the homepage for the latest desktop version (a JSON file: version2, url and the texts that tell what is new)
// and tells whether it is newer than this build (Application.version). A failed check counts as up to date.
[Prefab("DesktopVersionCheck", true)]
public class DesktopVersionCheck : Singleton<DesktopVersionCheck>
{
	// the homepage as SSS3Engine links it; the path is invented (no code names one)
	public const string URL = "https://www.skyviewer.example/desktop/version.json";

	public enum Status { None, Checking, FinishedVersionPending, FinishedVersionUpToDate }

	[Serializable]
	public class DescItem
	{
		public string text = "";
		public string color = "";
		public string size = "";
		public string align = "";
	}

	[Serializable]
	public class Data
	{
		public string version2 = "";
		public string url = "";
		public DescItem[] descs;
	}

	[NonSerialized] public Status status = Status.None;
	[NonSerialized] public Data data = new Data();
	public Action onVersionCheckFinish;

	public void LoadVersionFromWeb(Action onFinish)
	{
		// A call made while a check runs is ignored, and its onFinish is never called.
		if (status == Status.Checking)
			return;
		status = Status.Checking;
		StartCoroutine(Check(onFinish));
	}

	IEnumerator Check(Action onFinish)
	{
		using (UnityWebRequest request = UnityWebRequest.Get(URL))
		{
			yield return request.SendWebRequest();
			Data loaded = null;
			if (!request.isNetworkError && !request.isHttpError)
			{
				try { loaded = JsonUtility.FromJson<Data>(request.downloadHandler.text); }
				catch (Exception e) { Debug.LogWarning("DesktopVersionCheck: invalid version data: " + e.Message); }
			}
			else
			{
				Debug.LogWarning("DesktopVersionCheck: " + request.error);
			}
			// A failed request or invalid JSON leaves empty data, and IsNewer reads that as up to
			// date.
			data = loaded ?? new Data();
			status = IsNewer(data.version2, Application.version) ? Status.FinishedVersionPending : Status.FinishedVersionUpToDate;
		}
		// The callbacks run only after status and data are set and the request is disposed.
		if (onFinish != null)
			onFinish();
		if (onVersionCheckFinish != null)
			onVersionCheckFinish();
	}

	static bool IsNewer(string version, string current)
	{
		Version v, c;
		// Version.TryParse needs two to four numeric parts. "1.2" parses, but "1" and "1.2b" do
		// not, and they count as not newer.
		if (string.IsNullOrEmpty(version) || !Version.TryParse(version, out v))
			return false;
		// If this build's own version does not parse, any valid remote version counts as newer.
		return !Version.TryParse(current, out c) || v > c;
	}
}
