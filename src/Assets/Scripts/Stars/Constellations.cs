/*
 * Finds which constellation contains a sky position: a 3D position is turned into right ascension
 * and declination, passed through StarsData.PrecessHrDeg with epochs 2000 and 1875, and then
 * matched against the boundaryPoints bands.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DrariFen.Stars
{
	public class ConstellationsData : MonoBehaviour
	{
		public enum ConstellationNameSource
		{
			Latin,
			Localized
		}

		public List<BoundaryLine> boundaryLines = new List<BoundaryLine>();

		public List<BoundaryPoint> boundaryPoints = new List<BoundaryPoint>();

		public StarsData stars;

		public Constellation[] constellations = new Constellation[88];

		public ConstellationNameSource nameSource;

		public Quaternion rotation1875ToJ2000 = Quaternion.identity;

		public int FindConstellationIDFromPosition(Vector3 position)
		{
			return FindConstellationIDFromRaDe(StarsData.ConvertPosition3DToRaDe(position));
		}

		public int FindConstellationIDFromRaDe(Vector2 raDe)
		{
			raDe = StarsData.PrecessHrDeg(raDe, 2000f, 1875f);
			for (int i = 0; i < boundaryPoints.Count; i++)
			{
				// A band bounds declination only from below, so the first band in list order wins
				// if its southern edge is at or under the star and its right ascension range
				// [lrAsc, urAsc) holds the star; the order of boundaryPoints decides the result,
				// and no match gives -1.
				if (raDe.y >= boundaryPoints[i].soDec && raDe.x >= boundaryPoints[i].lrAsc && raDe.x < boundaryPoints[i].urAsc)
				{
					return boundaryPoints[i].constellationID;
				}
			}
			return -1;
		}
	}

	[System.Serializable]
	public class BoundaryLine
	{
		public string name = "";

		public List<Vector3> points = new List<Vector3>();

		public int majorConstellationID = -1;

		public int minorConstellationID = -1;
	}

	[System.Serializable]
	public class BoundaryPoint
	{
		public float lrAsc;

		public float urAsc;

		public float soDec;

		public int constellationID = -1;
	}
}
