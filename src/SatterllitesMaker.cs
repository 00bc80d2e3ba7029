/*
 * Builds satellite elements from loaded TLE data, once per component. CreateElements hands itself
 * to the loader singleton and returns while loading is not finished. After that, every TLE id with
 * no existing Element under elementsHolder gets a new child object carrying a CalcTle orbit built
 * from its two lines and a Body of type Spacecraft parented to parentTarget, which is also
 * registered with the view when elementsAll exists.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using com.kleberswf.lib.core;

namespace DrariFen
{ 
public class SatellitesMaker : MonoBehaviour 
{
	public Element.Target parentTarget;
	public View view;
	public GameObject elementsHolder;
	bool elementsCreated;

	public void CreateElements()
	{
		if (!Singleton<CalcTLEUpdater>.Instance.CheckIfLoadFinishedAndLoadIfNot(CreateElements))
			return;
		if (elementsCreated)
			return;
		elementsCreated = true;
		Element[] elements = elementsHolder.GetComponentsInChildren<Element>(true);
		List<string> ids = new List<string>();
		foreach (var element in elements)
			ids.Add(element.id);
		// tleIDs, tleLines1 and tleLines2 are parallel lists read at the same index.
		for (int i = 0; i < Singleton<CalcTLEUpdater>.Instance.tleIDs.Count; i++)
		{
			string id = Singleton<CalcTLEUpdater>.Instance.tleIDs[i];
			if (ids.Contains(id))
			{
				string line1 = Singleton<CalcTLEUpdater>.Instance.tleLines1[i];
				string line2 = Singleton<CalcTLEUpdater>.Instance.tleLines2[i];

				Zeptomoby.OrbitTools.Orbit orbit = new Zeptomoby.OrbitTools.Orbit(new Zeptomoby.OrbitTools.Tle("", line1, line2));
			}
			else
			{
				// Adding the id here means a repeat of it later in the list counts as existing and
				// creates no second satellite.
				ids.Add(id);
				string line1 = Singleton<CalcTLEUpdater>.Instance.tleLines1[i];
				string line2 = Singleton<CalcTLEUpdater>.Instance.tleLines2[i];
				Zeptomoby.OrbitTools.Tle tle = new Zeptomoby.OrbitTools.Tle("", line1, line2);
				Zeptomoby.OrbitTools.Orbit orbit = new Zeptomoby.OrbitTools.Orbit(tle);

				GameObject sat = new GameObject("satellite_" + id);
				sat.transform.SetParent(transform, false);
				CalcTle calcTle = sat.AddComponent<CalcTle>();
				calcTle.SetTLE(line1, line2);
				calcTle.calcMetrics = MDist.MType.Km;
				// Inverse of the TLE mean motion divided by 365.25; e.g. mean motion 15 gives
				// (1/15)/365.25 ≈ 0.000183.
				calcTle.orbitalPeriod = (float)((1.0 / tle.GetField(Zeptomoby.OrbitTools.Tle.Field.MeanMotion)) / 365.25);

				calcTle.smAxis = MDist.CreateKm((float)(orbit.SemiMajor * 6367));
				calcTle.radius.size = 1f;
				calcTle.radius.space = 0;


				Body sat_body = sat.AddComponent<Body>();
				sat_body.id = id;
				sat_body.type = Body.BodyType.Spacecraft;
				sat_body.SetParent(parentTarget);

				sat_body.UpdateViewDistanceMax();


				if (view.elementsAll != null)
					view.elementsAll.AddElement(sat_body);
				
			}
		}

	}
}
}
