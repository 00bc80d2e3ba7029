/*
 * Downloads two-line element text from downloadFromUrl, parses it into the parallel lists tleIDs,
 * tleLines1 and tleLines2, keeps the raw text in PlayerPrefs, and answers lookups by id. LoadTLEs
 * first reparses any cached text, then uses updateOncePerDays and dateTicksLastUpdate to decide
 * whether to download. DownloadStart creates the WWW request and activates the GameObject, so
 * Update polls DownloadUpdate each frame until the request finishes or 10 seconds pass.
 * DownloadFinish parses the result, stamps the time, saves the text and invokes onLoad. Requests
 * for id "iss" are passed to the CalcTLEUpdaterISS component. LoadTLEs acts only from Status.None,
 * which CancelLoad, ClearNonSerialized and ClearAll restore.
 */
using System; 
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Debug = UnityEngine.Debug;

namespace DrariFen {
[com.kleberswf.lib.core.Prefab("CalcTLEUpdater", true)]
[RequireComponent(typeof(CalcTLEUpdaterISS))]
public class CalcTLEUpdater : com.kleberswf.lib.core.Singleton<CalcTLEUpdater> {

	public string downloadFromUrl = ""; //http : http://www.celestrak.com/NORAD/elements/active.txt  ,  https : N.A.
	
	public int updateOncePerDays = 7; // 1~ : grace time from last update in days , 0 : always update , -1 : no update
	
	/// <summary>
	/// Stays -1 until a parse succeeds, and ClearAll resets it to -1; while it is -1 the
	/// grace-period check is skipped and a download is started.
	/// </summary>
	[HideInInspector] public long dateTicksLastUpdate = -1;
	
	/// <summary>
	/// Entries at the same index in these three lists form one record, and TLEDataParse clears and
	/// refills all three together.
	/// </summary>
	[HideInInspector] public List<string> tleIDs = new List<string>();
	[HideInInspector] public List<string> tleLines1 = new List<string>();
	[HideInInspector] public List<string> tleLines2 = new List<string>();

	private WWW www;

	public Action onLoad;

	private CalcTLEUpdaterISS iss = null;
	//==============================================================================================================
	
	[System.NonSerialized] public Status status = Status.None; //Loading,NotNecessary,Error,Successful
	[System.NonSerialized] public float statusTime = float.NaN;
	
	public enum Status {
		None,
		Loading, 
		NotNecessary, //not loading or updateOncePerDays==-1
		Error,
		Successful,
	}
	//==============================================================================================================

	protected virtual string GetPlayerPrefsKey() { return PlayerPrefsKey; }
	private const string PlayerPrefsKey = @"TLEData";
	
	//==============================================================================================================

	public void LoadTLEs() {
		
		// Only a fresh state starts loading, so an Error, Successful or NotNecessary result stays
		// until one of the clear or cancel methods resets status.
		if( status != Status.None ) return;
		
		// Cached text is parsed first, so Get can answer from the last saved set even when the
		// download is skipped or fails.
		if( PlayerPrefs.HasKey(GetPlayerPrefsKey()) ) FinalizeData(PlayerPrefs.GetString(GetPlayerPrefsKey()));
		
		if( updateOncePerDays == -1 ) {
			SetStatus(Status.NotNecessary); return;
		}
		else if( updateOncePerDays > 0 && dateTicksLastUpdate != -1 ) {
			DateTime dateLastUpdate = new DateTime(dateTicksLastUpdate,DateTimeKind.Utc);
			TimeSpan timeSpanDownloadGrace = new TimeSpan(updateOncePerDays,0,0,0,0);
			if( (DateTime.Now-dateLastUpdate) < timeSpanDownloadGrace ) {
				SetStatus(Status.NotNecessary); return;
			}
		}

		CalcTLEUpdater inst = CalcTLEUpdater.Instance; //this instance is a prefab inspector variable with active to false . so that Update(),Start() is not called before GameObject.SetActive(true) while this function is an API function

		DownloadStart();
	}

	public virtual void LoadTLEsAll() {
		LoadTLEs();
		if ( iss == null ) iss = GetComponent<CalcTLEUpdaterISS>();
		iss.LoadTLEsAll();
	}

	public virtual bool Get(string id,out string line1,out string line2, double jd) {
		
		if( id == "iss" ) {
			if ( iss == null ) iss = GetComponent<CalcTLEUpdaterISS>();
			return iss.Get(jd,out line1,out line2);
		}
		
		line1 = "";
		line2 = "";
		
		int found = tleIDs.IndexOf(id);
		if( found == -1 ) return false;
		line1 = tleLines1[found];
		line2 = tleLines2[found];
		return true;
	}
	

	/// <summary>
	/// Returns false only while a download is pending, registering the callback to be called on
	/// success; it returns true for any other status, including Error.
	/// </summary>
	public bool CheckIfLoadFinishedAndLoadIfNot(Action _onLoad) {
		
		if( status == Status.None ) LoadTLEs();
		
		if( status == Status.Loading ) {
			
			// Removing before adding keeps a delegate that is passed again from being registered
			// twice.
			this.onLoad -= _onLoad;
			this.onLoad += _onLoad;
			return false;
		}
		return true;
	}

	public virtual bool CheckIfLoadFinishedAndLoadIfNot(string id, Action _onLoad) {
		
		if( id == "iss" ) {
			if ( iss == null ) iss = GetComponent<CalcTLEUpdaterISS>();
			return iss.CheckIfLoadFinishedAndLoadIfNot(id,_onLoad);
		}
		
		return CheckIfLoadFinishedAndLoadIfNot(_onLoad);
	}

	public void CancelLoad() {
		if( status == Status.Loading ) {
			ClearDownloadVars();
			this.status = Status.None;
		}
	}

	public void ClearNonSerialized() {
		ClearDownloadVars();
		this.onLoad = null;
		this.status = Status.None;
		this.statusTime = float.NaN;
	}

	public virtual void ClearAll() {
		ClearDownloadVars();
		//  Serialized variables
		tleIDs.Clear();
		tleLines1.Clear();
		tleLines2.Clear();
		this.onLoad = null;
		this.dateTicksLastUpdate = -1;
		this.status = Status.None;
		this.statusTime = float.NaN;
		
		if( PlayerPrefs.HasKey(GetPlayerPrefsKey()) ) PlayerPrefs.DeleteKey(GetPlayerPrefsKey());
	}

	private void ClearDownloadVars() {
		if( www != null ) {
			www.Dispose();
			www = null;
		}
	}

	/// <summary>
	/// statusTime changes only on a real change of status, so the Loading call made each frame in
	/// DownloadUpdate keeps the start time that the timeout is measured from.
	/// </summary>
	private void SetStatus(Status _status) {
		if( status == _status ) return;
		this.status = _status;
		statusTime = Time.time;
	}

	//==============================================================================================================
	
	private void Update() {
		if( status == Status.Loading && www != null ) DownloadUpdate();
	}

	//==============================================================================================================

	private void DownloadStart() {
		
		if( status == Status.Loading ) return;
		
		SetStatus(Status.Loading);

		www = new WWW(downloadFromUrl);

		// Update runs only while the GameObject is active, and it is what drives DownloadUpdate.
		gameObject.SetActive(true);
	}

	private void DownloadUpdate() {
		
		SetStatus(Status.Loading);
		
		if( !www.isDone ) { // 10sec timeout
			// Example: a download started at Time.time 5.0 that is still unfinished at 15.1 is
			// marked Error and its request disposed.
			if( Time.time-statusTime>10f ) {
				SetStatus(Status.Error);
				Debug.Log(GetPlayerPrefsKey()+" Download Error - timeout");
				ClearDownloadVars();
			}
			return;
		}
		
		// A response without an error but with empty text is also treated as a failure.
		if( www != null && string.IsNullOrEmpty(www.error) && !string.IsNullOrEmpty(www.text) ) {
			// The text is copied out before ClearDownloadVars disposes the request.
			string data = www.text;
			ClearDownloadVars();
			DownloadFinish(data);
		}
		else {
			SetStatus(Status.Error);
			Debug.Log(GetPlayerPrefsKey()+" Download Error : www.error["+(www!=null?www.error:"null")+"]");
			ClearDownloadVars();
		}
	}

	private void DownloadFinish(string data) {

		if( FinalizeData(data) ) {
			SetStatus(Status.Successful);
			dateTicksLastUpdate = DateTime.Now.Ticks;
			PlayerPrefs.SetString(GetPlayerPrefsKey(),data);
			if( this.onLoad != null ) this.onLoad();
		}
		else {
			SetStatus(Status.Error);
			Debug.Log(GetPlayerPrefsKey()+"TLE Data Parse Error");
			// TLEDataParse clears the lists before it fails, so the cached text is parsed again to
			// restore the previous set; onLoad is not called in this case.
			if( PlayerPrefs.HasKey(GetPlayerPrefsKey()) ) FinalizeData(PlayerPrefs.GetString(GetPlayerPrefsKey()));
			
		}
	}

	protected virtual bool FinalizeData(string data) {
		bool b = TLEDataParse(data,ref tleIDs,ref tleLines1,ref tleLines2);

		for( int i=0; i<tleIDs.Count; i++ ) {
			// Ids beginning with "iss" or "hst" in any case are shortened, so a name line such as
			// "ISS (ZARYA)" is stored as "iss".
			if( tleIDs[i].Length >= 3 && tleIDs[i].Substring(0,3).ToLower() == "iss" ) tleIDs[i] = "iss";
			if( tleIDs[i].Length >= 3 && tleIDs[i].Substring(0,3).ToLower() == "hst" ) tleIDs[i] = "hst";
		}
		
		return b;
	}

	protected static bool TLEDataParse(string data,ref List<string> tleIDs,ref List<string> tleLines1,ref List<string> tleLines2) {

		tleIDs.Clear();
		tleLines1.Clear();
		tleLines2.Clear();
		
		// Accepts any mix of line endings; the empty entries this split produces are skipped in
		// the loop.
		string[] lines = data.Split(new string[]{"\r\n","\r","\n"},StringSplitOptions.None);
		
		if( lines == null || lines.Length==0 ) {
			Debug.LogError("TLE Data Parse Error : No Lines Found In Data["+data+"]");
			return false;
		}

		string id = "";
		string line1 = "";
		string line2 = "";
		int lastLineKey = -1;
		
		for( int i=0; i<lines.Length; i++ ) {
			
			string line = lines[i];
			
			if( string.IsNullOrEmpty(line) ) continue;
			
			line = line.Trim();
			
			int lineKey = 0; // 0 : id , 1 : data line 1 , 2 : data line 2
			// After trimming, a data line must be exactly 69 characters and start with "1 " or "2
			// "; any other non-empty line counts as a name line.
			if( line.Length == 69 ) {
				string key = line.Substring(0,2);
				if( key=="1 " ) lineKey = 1; else if( key=="2 " ) lineKey = 2;
			}
			
			if( lineKey > 0 ) {
				if( lineKey != lastLineKey+1 ) {
					Debug.LogError("TLE Data Parse Error - Invalid Data Line : Found LineKey["+lineKey+"] while LastLineKey["+lastLineKey+"] in Line["+line+"]");
					lineKey = 0;
				}
			}

			switch( lineKey ) {
					case 0:	id = line;							line1 = "";						line2 = "";						lastLineKey = 0;	break;
					case 1:											line1 = line;					line2 = "";						lastLineKey = 1;	continue;
					case 2:															line2 = line;
						
						tleIDs.Add(id);
						tleLines1.Add(line1);
						tleLines2.Add(line2);

						id = "";
						line1 = "";
						line2 = "";
						lastLineKey = -1;
					
					break;
			}

		}
		
		// Returns false when no complete record was found, even if the text had lines.
		return tleIDs.Count > 0;
	}
}
	

}
