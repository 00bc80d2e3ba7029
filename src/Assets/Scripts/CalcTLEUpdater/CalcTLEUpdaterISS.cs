/*
 * Keeps a series of ISS element sets under its own PlayerPrefs key and picks the one whose epoch
 * fits a requested Julian date. It reuses the base download and status flow, but FinalizeData also
 * fills tleJDs with each set's epoch, index-aligned with the line lists.
 */
using System; 
using System.Collections.Generic;
using UnityEngine;

namespace DrariFen {
	
[com.kleberswf.lib.core.Prefab("CalcTLEUpdater", true)]
[RequireComponent(typeof(CalcTLEUpdater))]
public class CalcTLEUpdaterISS : CalcTLEUpdater {

	// the following is different TLE Updating from CalcTLEUpdater::DownloadFinish() 
	[HideInInspector] public List<double> tleJDs = new List<double>();

	private const string PlayerPrefsKey = @"TLEDataISS";
	
	protected override string GetPlayerPrefsKey() { return PlayerPrefsKey; }
	
	protected override bool FinalizeData(string data) {
		
		if ( !TLEDataParse(data,ref tleIDs,ref tleLines1,ref tleLines2) ) return false;

		tleJDs.Clear();
		
		for ( int i=0; i<tleLines1.Count; i++ ) {
			double epochJD;
			if( !CalcTle.GetTLEEpochJD(tleLines1[i],out epochJD) ) Debug.LogError("CalcTLEUpdaterISS Epoch Parsing Error");
			// The epoch is added even when parsing it fails, so tleJDs stays aligned with
			// tleLines1.
			tleJDs.Add(epochJD);
		}

		return true;
	}

	

	public override void LoadTLEsAll() {
		this.LoadTLEs();
	}

	public bool Get(double jd,out string line1,out string line2) {
		
		line1 = "";
		line2 = "";

		if( double.IsNaN(jd) ) return false;

		if( tleJDs.Count == 0 ) return false;
		
		int jdIndex1st = -1;
		for( int i=0; i<tleJDs.Count; i++ ) if( !double.IsNaN(tleJDs[i]) ) {jdIndex1st = i; break;}
		if ( jdIndex1st == -1 ) return false;
		
		int jdIndexLast = -1;
		for( int i=tleJDs.Count-1; i>=jdIndex1st; i-- ) if( !double.IsNaN(tleJDs[i]) ) {jdIndexLast = i; break;}

		// Example: epochs from 2460000.5 to 2460100.5 accept jd from 2460000.5 up to 2460465.75.
		if ( jd<tleJDs[jdIndex1st] || jd>tleJDs[jdIndexLast]+365.25 ) return false;

		int jdIndex = jdIndex1st;
		// The scan stops at the first epoch later than jd, keeping the last set whose epoch is at
		// or before jd.
		for( int i=jdIndex1st+1; i<=jdIndexLast; i++ ) {
			if( tleJDs[i] <= jd ) jdIndex=i; else break;
		}

		line1 = tleLines1[jdIndex];
		line2 = tleLines2[jdIndex];

		return true;
	}
	
	public override bool Get(string id,out string line1,out string line2,double jd) {
		return Get(jd,out line1,out line2);
	}
	
	public override bool CheckIfLoadFinishedAndLoadIfNot(string id, Action _onLoad) {
		return CheckIfLoadFinishedAndLoadIfNot(_onLoad);
	}
	
	//==============================

	public override void ClearAll() {
		base.ClearAll();
		tleJDs.Clear();
	}
}
}
