/*
 * Looks up stellar values (temperature, absolute magnitude, color index, radius ratio and mass
 * ratio) in three serialized tables whose rows are keyed by MK class, class extension and Yerkes
 * class. The component searches the basic, Wolf-Rayet and carbon tables in that order and hands
 * each query to the first table that holds a row with the requested MK class. Table methods narrow
 * from an exact match, through averages over partially matching rows, down to an average over the
 * MK class alone, and temperature also interpolates between neighbouring extensions. When the
 * classes don't resolve a value, temperature falls back to a nearest color-index lookup, and
 * radius and mass fall back to the nearest row on a normalized HR diagram. Unresolved results are
 * NaN throughout.
 */
using UnityEngine;


namespace DrariFen.Stars
{
    [ExecuteInEditMode]
    public class StarSpectralClassHelperTable : MonoBehaviour
	{
        public Table tableBasic = new Table();
        public Table tableWolfRayet = new Table();
        public Table tableCarbon = new Table();

        private Table[] _tables;
        /// <summary>
        /// The array is built at first access from the three table references held at that moment,
        /// and its order sets search priority.
        /// </summary>
        private Table[] tables
		{
            get
			{
                if (_tables == null || _tables.Length == 0)
                    _tables = new Table[] { tableBasic, tableWolfRayet, tableCarbon };
                return _tables;
            }
		}

        /// <summary>
        /// Returns the first table in priority order with a row of this MK class, or null. A carbon
        /// class present in both the basic and carbon tables therefore resolves to the basic table.
        /// </summary>
        private Table FindTableWithMKClass(SpectralClass.MKClass mkClass)
        {
            for (int t = 0; t < tables.Length; t++)
            {
                Table tableCur = tables[t];
                if (tableCur.ContainsRowWithMKClass(mkClass))
                    return tableCur;
            }
            return null;
        }

        /// <summary>
        /// Looks only in the basic table, whatever the star's class.
        /// </summary>
        public float FindTemperatureKFromColorIndex(float colorIndex)
		{
            return tableBasic.FindTemperatureKFromColorIndex(colorIndex);
        }

        /// <summary>
        /// Restricts the nearest color-index match to the MK class's table. It uses the basic table
        /// when no table holds that class.
        /// </summary>
        public float FindTemperatureKFromColorIndex(SpectralClass.MKClass mkClass, float colorIndex)
		{
            Table table = FindTableWithMKClass(mkClass);
            if (table != null)
                return table.FindTemperatureKFromColorIndex(mkClass, colorIndex);
            return tableBasic.FindTemperatureKFromColorIndex(colorIndex);
        }

		/// <summary>
		/// specClass is dereferenced here, so callers must pass a non-null value. The result is NaN
		/// when no table holds the MK class.
		/// </summary>
		public float FindTemperatureK(SpectralClass specClass)
		{
            Table table = FindTableWithMKClass(specClass.mkClass);
            if (table != null)
                return table.FindTemperatureK(specClass.mkClass, specClass.mkClassExt, specClass.yerkesClass);
            return float.NaN;
        }

        /// <summary>
        /// Prefers the classification and uses colorIndex only when it yields NaN. With a null
        /// class and a NaN colorIndex the result is NaN.
        /// </summary>
        public float FindTemperatureK(SpectralClass specClass, float colorIndex)
		{
            float output = float.NaN;
            if (specClass != null)
			{
                output = FindTemperatureK(specClass);
                if (!float.IsNaN(output))
                    return output;
            }
            if (!float.IsNaN(colorIndex))
			{
                if (specClass != null)
                    output = FindTemperatureKFromColorIndex(specClass.mkClass, colorIndex);
                else
                    output = FindTemperatureKFromColorIndex(colorIndex);
            }
            return output;
        }

		public float FindAbsMag(SpectralClass specClass)
		{
            Table table = FindTableWithMKClass(specClass.mkClass);
            if (table != null)
                return table.FindAbsMag(specClass.mkClass, specClass.mkClassExt, specClass.yerkesClass);
            return float.NaN;
        }

        public float FindColorIndex(SpectralClass specClass)
        {
            Table table = FindTableWithMKClass(specClass.mkClass);
            if (table != null)
                return table.FindColorIndex(specClass.mkClass, specClass.mkClassExt, specClass.yerkesClass);
            return float.NaN;
        }

        /// <summary>
        /// A full classification first tries an exact row. Otherwise missing absMag or colorIndex
        /// values are filled from the class; both are by-value parameters, so the filling stays
        /// local. The HR-diagram match returns null, and so NaN, if either value is still NaN.
        /// </summary>
        public float FindRadiusRatio(float colorIndex, float absMag, SpectralClass specClass = null)
        {
            Table.Row rowNearest;
            if (specClass != null)
            {
                if (specClass.HasAllClasses())
				{
                    float foundRadiusRatio = float.NaN;
                    Table table = FindTableWithMKClass(specClass.mkClass);
                    if (table != null)
                        foundRadiusRatio = table.FindRadiusRatio(specClass.mkClass, specClass.mkClassExt, specClass.yerkesClass);
                    if (!float.IsNaN(foundRadiusRatio))
                        return foundRadiusRatio;
                }
                if (float.IsNaN(absMag))
                    absMag = FindAbsMag(specClass);
                if (float.IsNaN(colorIndex))
                    colorIndex = FindColorIndex(specClass);
            }
            rowNearest = FindNearesRowAccordingToHRDiagramDistance(colorIndex, absMag);
            if (rowNearest != null)
                return rowNearest.radiusRatio;
            return float.NaN;
        }

        /// <summary>
        /// Unlike FindRadiusRatio, missing colorIndex or absMag are not derived from the class, so
        /// a NaN input gives NaN unless the exact class row matches.
        /// </summary>
        public float FindMassRatio(float colorIndex, float absMag, SpectralClass specClass = null)
        {
            Table.Row rowNearest;
            if (specClass != null && specClass.HasAllClasses())
            {
                float foundMassRatio = float.NaN;
                Table table = FindTableWithMKClass(specClass.mkClass);
                if (table != null)
                    foundMassRatio = table.FindMassRatio(specClass.mkClass, specClass.mkClassExt, specClass.yerkesClass);
                if (!float.IsNaN(foundMassRatio))
                    return foundMassRatio;
            }
            rowNearest = FindNearesRowAccordingToHRDiagramDistance(colorIndex, absMag);
            if (rowNearest != null)
                return rowNearest.massRatio;
            return float.NaN;
        }

        /// <summary>
        /// Seeds the search with the first row of the first table, so the basic table must have at
        /// least one row. It then scans every row of all three tables by squared distance on the
        /// normalized diagram. On an exact tie, a candidate replaces the current nearest when it
        /// matches a requested class the current one lacks, with MK class weighed above Yerkes
        /// class. Among rows matching both, the closer mkClassExt wins.
        /// </summary>
        private Table.Row FindNearesRowAccordingToHRDiagramDistance(float colorIndex, float absMag, SpectralClass specClass = null)
        {
            if (float.IsNaN(colorIndex) || float.IsNaN(absMag))
                return null;
            Table[] tables = this.tables;
            Vector2 approxPos = ApproximatePercentualPositionOnHRDiagram(colorIndex, absMag);
            Vector2 posCur = ApproximatePercentualPositionOnHRDiagram(tables[0].rows[0].colorIndex, tables[0].rows[0].absMag);
            float curSqrMagnitude = Vector2.SqrMagnitude(approxPos - posCur);
            Table.Row rowNearest = tables[0].rows[0];
            SpectralClass.MKClass curMKClass = SpectralClass.MKClass.None;
            float curMKClassExt = float.NaN;
            SpectralClass.YerkesClass curYerkesClass = SpectralClass.YerkesClass.None;
            if (specClass != null)
			{
                curMKClass = specClass.mkClass;
                curMKClassExt = specClass.mkClassExt;
                curYerkesClass = specClass.yerkesClass;
            }
            for (int t = 0; t < tables.Length; t++)
			{
                Table tableCur = tables[t];
                for (int r = 0; r < tableCur.rows.Length; r++)
				{
                    // Skips the seed row, whose distance is already in curSqrMagnitude.
                    if (t != 0 || r != 0)
					{
                        Table.Row rowCur = tableCur.rows[r];
                        posCur = ApproximatePercentualPositionOnHRDiagram(rowCur.colorIndex, rowCur.absMag);
                        float sqrMagnitude = Vector2.SqrMagnitude(approxPos - posCur);
                        if (curSqrMagnitude > sqrMagnitude)
						{
                            curSqrMagnitude = sqrMagnitude;
                            rowNearest = rowCur;
                        } else if (curSqrMagnitude == sqrMagnitude)
						{
                            if (rowNearest.mkClass != curMKClass && rowNearest.yerkesClass != curYerkesClass && rowNearest.mkClassExt != curMKClassExt)
                            {
                                if (rowCur.mkClass == curMKClass || rowCur.yerkesClass == curYerkesClass || rowCur.mkClassExt == curMKClassExt)
                                    rowNearest = rowCur;
                            }
                            else if (rowNearest.mkClass != curMKClass && rowNearest.yerkesClass != curYerkesClass)
                            {
                                if (rowCur.mkClass == curMKClass || rowCur.yerkesClass == curYerkesClass)
                                    rowNearest = rowCur;
                            } else if (rowNearest.mkClass != curMKClass)
							{
                                if (rowCur.mkClass == curMKClass)
                                    rowNearest = rowCur;
                            } else if (rowNearest.yerkesClass != curYerkesClass)
							{
                                if (rowCur.yerkesClass == curYerkesClass)
                                    rowNearest = rowCur;
                                else if (rowNearest.mkClassExt != curMKClassExt && float.IsNaN(curMKClassExt) && Mathf.Abs(curMKClassExt - rowCur.mkClassExt) < Mathf.Abs(curMKClassExt - rowNearest.mkClassExt))
                                    rowNearest = rowCur;
                            } else if (rowNearest.mkClassExt != curMKClassExt && !float.IsNaN(curMKClassExt) && Mathf.Abs(curMKClassExt - rowCur.mkClassExt) < Mathf.Abs(curMKClassExt - rowNearest.mkClassExt))
                                rowNearest = rowCur;
                        }
                    }
                }
            }
            return rowNearest;
        }

        /// <summary>
        /// Axis bounds. AbsMagMin is the faint end, so magnitude 19 maps to y=0 and -10 maps to
        /// y=1.
        /// </summary>
        private const float HRDiagram_ColorIndexMin = -3f;
        private const float HRDiagram_ColorIndexMax = 2.2f;
        private const float HRDiagram_AbsMagMin = 19f;
        private const float HRDiagram_AbsMagMax = -10f;
        /// <summary>
        /// Both axes are normalized to 0..1 over the bounds above, and y is then divided by the
        /// width/height aspect, giving magnitude differences more weight in distances. For example,
        /// colorIndex -0.4 gives x=2.6/5.2=0.5, and absMag 4.5 gives y=(4.5-19)/(-29)=0.5, then
        /// 0.5/0.7472826≈0.669. Values outside the bounds give coordinates outside 0..1.
        /// </summary>
        public static Vector2 ApproximatePercentualPositionOnHRDiagram(float colorIndex, float absMag)
        {
            // Position x
            float x = (colorIndex - HRDiagram_ColorIndexMin) / (HRDiagram_ColorIndexMax - HRDiagram_ColorIndexMin);
            // Position y
            float y = (absMag - HRDiagram_AbsMagMin) / (HRDiagram_AbsMagMax - HRDiagram_AbsMagMin);
            y /= HRDiagram_ColorIndexAbsMagAspect; // This keeps aspect ratio so the HRD diagram gets saved regarding suggested aspect when the values are corrected with aspect
            return new Vector2(
                x,
                y
            );
        }
        private const float HRDiagram_ColorIndexAbsMagAspect = 0.7472826f; // width / height of the diagram

        /// <summary>
        /// Rows are scanned linearly in every lookup, and no sort order is assumed.
        /// </summary>
        [System.Serializable]
        public class Table
        {
            public Row[] rows;

            public bool ContainsRowWithMKClass(SpectralClass.MKClass mkClass)
            {
                for (int i = 0; i < this.rows.Length; i++)
                {
                    if (this.rows[i].mkClass == mkClass)
                        return true;
                }
                return false;
            }

            /// <summary>
            /// Ties on color-index distance keep the earlier row. The temperature then averages all
            /// rows in the table with that exact colorIndex, not only rows of this MK class. With
            /// no row of the class, it uses the class-agnostic overload.
            /// </summary>
            public float FindTemperatureKFromColorIndex(SpectralClass.MKClass mkClass, float colorIndex)
            {
                int indexNearest = -1;
                float colorIndexDifNearest = float.NaN;
                for (int i = 0; i < this.rows.Length; i++)
                {
                    if (this.rows[i].mkClass == mkClass)
                    {
                        float colorIndexDif = Mathf.Abs(colorIndex - this.rows[i].colorIndex);
                        if (indexNearest == -1 || colorIndexDifNearest > colorIndexDif)
                        {
                            indexNearest = i;
                            colorIndexDifNearest = colorIndexDif;
                        }
                    }
                }
                if (indexNearest == -1)
                    return FindTemperatureKFromColorIndex(colorIndex);
                return FindAverageTemperatureKOfColorIndex(this.rows[indexNearest].colorIndex);
            }

            /// <summary>
            /// Requires at least one row. For example, rows with colorIndex 0.0, 0.3 and 0.3 and
            /// temperatures 10000, 7000 and 7400, queried with 0.25, pick colorIndex 0.3 and return
            /// (7000+7400)/2 = 7200.
            /// </summary>
            public float FindTemperatureKFromColorIndex(float colorIndex)
            {
                int indexNearest = 0;
                float colorIndexDifNearest = Mathf.Abs(colorIndex - this.rows[0].colorIndex);
                for (int i = 1; i < this.rows.Length; i++)
                {
                    float colorIndexDif = Mathf.Abs(colorIndex - this.rows[i].colorIndex);
                    if (colorIndexDifNearest > colorIndexDif)
                    {
                        indexNearest = i;
                        colorIndexDifNearest = colorIndexDif;
                    }
                }
                return FindAverageTemperatureKOfColorIndex(this.rows[indexNearest].colorIndex);
            }

            /// <summary>
            /// Exact float equality is intended here, since colorIndex always comes from a row of
            /// this same table.
            /// </summary>
            private float FindAverageTemperatureKOfColorIndex(float colorIndex)
            {
                int count = 0;
                float sumTemperatureK = 0f;
                for (int i = 0; i < this.rows.Length; i++)
                {
                    if (this.rows[i].colorIndex == colorIndex)
                    {
                        count++;
                        sumTemperatureK += this.rows[i].temperatureK;
                    }
                }
                if (count == 0)
                    return float.NaN;
                return sumTemperatureK / count;
            }

            /// <summary>
            /// A missing extension falls back to the MK-class average, and a missing Yerkes class
            /// to extension interpolation. The first loop tests only the first row with matching MK
            /// and Yerkes class and breaks if its extension differs. A later exact row still comes
            /// out exact, because equal extensions go to the right bound and give a lerp factor of
            /// 1.
            /// </summary>
            public float FindTemperatureK(SpectralClass.MKClass mkClass, float mkClassExt, SpectralClass.YerkesClass yerkesClass)
            {
                if (mkClass == SpectralClass.MKClass.None)
                {
                    Debug.LogError("cannot find temperature from empty mkClass");
                    return float.NaN;
                }
                if (float.IsNaN(mkClassExt))
                    return FindTemperatureK(mkClass);
                if (yerkesClass == SpectralClass.YerkesClass.None)
                    return FindTemperatureK(mkClass, mkClassExt);
                bool mkClassFound = false;
                bool yerkesClassFound = false;
                for (int i = 0; i < this.rows.Length; i++)
                {
                    if (this.rows[i].mkClass == mkClass)
                    {
                        mkClassFound = true;
                        if (this.rows[i].yerkesClass == yerkesClass)
                        {
                            yerkesClassFound = true;
                            if (this.rows[i].mkClassExt == mkClassExt)
                                return this.rows[i].temperatureK;
                            else
                                break;
                        }
                    }
                }
                if (!mkClassFound)
                    return float.NaN;
                // The MK class exists but not with this Yerkes class, so Yerkes is ignored and the
                // extension-only overload decides.
                if (!yerkesClassFound)
                    return FindTemperatureK(mkClass, mkClassExt);
                // try to find the value of temperature by the nearest value of mkClassExt
                float mkClassExt_left = float.NaN;
                float mkClassExt_right = float.NaN;
                float temperatureK_left = float.NaN;
                float temperatureK_right = float.NaN;
                for (int i = 0; i < this.rows.Length; i++)
                {
                    if (this.rows[i].mkClass == mkClass && this.rows[i].yerkesClass == yerkesClass)
                    {
                        float mkClassExtCur = this.rows[i].mkClassExt;
                        float temperatureKCur = this.rows[i].temperatureK;
                        if (mkClassExtCur < mkClassExt)
                        {
                            if (float.IsNaN(mkClassExt_left) || mkClassExtCur > mkClassExt_left)
							{
                                mkClassExt_left = mkClassExtCur;
                                temperatureK_left = temperatureKCur;
                            }
                        } else if (float.IsNaN(mkClassExt_right) || mkClassExtCur < mkClassExt_right)
						{
                            mkClassExt_right = mkClassExtCur;
                            temperatureK_right = temperatureKCur;
                        }
                    }
                }
                // For example, extension 5 between rows at 3 (9000 K) and 7 (7000 K) gives a
                // factor of (5-3)/(7-3)=0.5 and a result of 8000 K. With only one side present,
                // that side's temperature is returned unchanged.
                if (!float.IsNaN(temperatureK_left) && !float.IsNaN(temperatureK_right))
                    return Mathf.Lerp(
                        temperatureK_left,
                        temperatureK_right,
                        (mkClassExt - mkClassExt_left) / (mkClassExt_right - mkClassExt_left)
                    );
                if (!float.IsNaN(temperatureK_left))
                    return temperatureK_left;
                if (!float.IsNaN(temperatureK_right))
                    return temperatureK_right;
                return float.NaN;
            }

            /// <summary>
            /// Finds the closest extension below and above the requested one, or an exact match,
            /// among rows of the MK class, ignoring Yerkes class.
            /// </summary>
            public float FindTemperatureK(SpectralClass.MKClass mkClass, float mkClassExt)
            {
                if (mkClass == SpectralClass.MKClass.None)
                {
                    Debug.LogError("cannot find temperature from empty mkClass");
                    return float.NaN;
                }
                if (float.IsNaN(mkClassExt))
                    return FindTemperatureK(mkClass);
                bool mkClassFound = false;
                // try to find the exact value
                float mkClassExt_exact = float.NaN;
                float mkClassExt_left = float.NaN;
                float mkClassExt_right = float.NaN;
                for (int i = 0; i < this.rows.Length; i++)
                {
                    if (this.rows[i].mkClass == mkClass)
                    {
                        mkClassFound = true;
                        float mkClassExtCur = this.rows[i].mkClassExt;
                        if (mkClassExtCur == mkClassExt)
                        {
                            mkClassExt_exact = mkClassExtCur;
                            // Stopping at the first exact row is enough, because the pass below
                            // averages every row with that extension.
                            break;
                        } else if (mkClassExtCur < mkClassExt)
						{
                            if (float.IsNaN(mkClassExt_left) || mkClassExtCur > mkClassExt_left)
                                mkClassExt_left = mkClassExtCur;
                        } else if (float.IsNaN(mkClassExt_right) || mkClassExtCur < mkClassExt_right)
                            mkClassExt_right = mkClassExtCur;
                    }
                }
                if (!mkClassFound)
                    return float.NaN;
                if (!float.IsNaN(mkClassExt_exact))
				{
                    int countFound = 0;
                    float temperatureKSumFound = 0f;
                    for (int i = 0; i < this.rows.Length; i++)
                    {
                        if (this.rows[i].mkClass == mkClass && this.rows[i].mkClassExt == mkClassExt_exact)
                        {
                            countFound++;
                            temperatureKSumFound += this.rows[i].temperatureK;
                        }
                    }
                    // Never divides by zero, since the row that set mkClassExt_exact matches here
                    // too.
                    return temperatureKSumFound / countFound;
                }
                // try to find the value of temperature by the nearest value of mkClassExt
                int countFoundL = 0;
                int countFoundR = 0;
                float temperatureK_sumFoundL = 0f;
                float temperatureK_sumFoundR = 0f;
                // Several rows can share an extension with different Yerkes classes, so each bound
                // is averaged before interpolating. For example, left rows at 8000 and 9000 K
                // average to 8500.
                for (int i = 0; i < this.rows.Length; i++)
                {
                    if (this.rows[i].mkClass == mkClass)
                    {
                        if (this.rows[i].mkClassExt == mkClassExt_left)
						{
                            countFoundL++;
                            temperatureK_sumFoundL += this.rows[i].temperatureK;
                        } else if (this.rows[i].mkClassExt == mkClassExt_right)
                        {
                            countFoundR++;
                            temperatureK_sumFoundR += this.rows[i].temperatureK;
                        }
                    }
                }
                if (countFoundL > 0 && countFoundR > 0)
                    return Mathf.Lerp(
                        temperatureK_sumFoundL / countFoundL,
                        temperatureK_sumFoundR / countFoundR,
                        (mkClassExt - mkClassExt_left) / (mkClassExt_right - mkClassExt_left)
                    );
                if (countFoundL > 0)
                    return temperatureK_sumFoundL / countFoundL;
                if (countFoundR > 0)
                    return temperatureK_sumFoundR / countFoundR;
                return float.NaN;
            }

            /// <summary>
            /// A plain average over every row of the MK class, or NaN if none exists.
            /// </summary>
            public float FindTemperatureK(SpectralClass.MKClass mkClass)
            {
                if (mkClass == SpectralClass.MKClass.None)
                {
                    Debug.LogError("cannot find temperature from empty mkClass");
                    return float.NaN;
                }
                int countFound = 0;
                float temperatureKSumFound = 0f;
                for (int i = 0; i < this.rows.Length; i++)
                {
                    if (this.rows[i].mkClass == mkClass)
                    {
                        countFound++;
                        temperatureKSumFound += this.rows[i].temperatureK;
                    }
                }
                if (countFound > 0)
                    return temperatureKSumFound / countFound;
                return float.NaN;
            }

            /// <summary>
            /// The match narrows step by step: an exact triple first, then an average over MK and
            /// Yerkes class, then the MK-class average. When Yerkes class is None, the MK and
            /// extension average is used instead. No interpolation is done, and None returns NaN
            /// without logging.
            /// </summary>
            public float FindAbsMag(SpectralClass.MKClass mkClass, float mkClassExt, SpectralClass.YerkesClass yerkesClass)
            {
                if (mkClass == SpectralClass.MKClass.None)
                    return float.NaN;
                if (yerkesClass == SpectralClass.YerkesClass.None)
                    return FindAbsMag(mkClass, mkClassExt);
                if (float.IsNaN(mkClassExt))
                    return FindAbsMag(mkClass, yerkesClass);
                for (int i = 0; i < this.rows.Length; i++)
                {
                    if (this.rows[i].mkClass == mkClass && this.rows[i].mkClassExt == mkClassExt && this.rows[i].yerkesClass == yerkesClass)
                        return this.rows[i].absMag;
                }
                return FindAbsMag(mkClass, yerkesClass);
            }

            private float FindAbsMag(SpectralClass.MKClass mkClass, float mkClassExt)
            {
                if (mkClass == SpectralClass.MKClass.None)
                    return float.NaN;
                if (float.IsNaN(mkClassExt))
                    return FindAbsMag(mkClass);
                int countFound = 0;
                float absMagSumFound = 0f;
                for (int i = 0; i < this.rows.Length; i++)
                {
                    if (this.rows[i].mkClass == mkClass && this.rows[i].mkClassExt == mkClassExt)
                    {
                        countFound++;
                        absMagSumFound += this.rows[i].absMag;
                    }
                }
                if (countFound > 0)
                    return absMagSumFound / countFound;
                return FindAbsMag(mkClass);
            }

            private float FindAbsMag(SpectralClass.MKClass mkClass, SpectralClass.YerkesClass yerkesClass)
            {
                if (mkClass == SpectralClass.MKClass.None)
                    return float.NaN;
                if (yerkesClass == SpectralClass.YerkesClass.None)
                    return FindAbsMag(mkClass);
                int countFound = 0;
                float absMagSumFound = 0f;
                for (int i = 0; i < this.rows.Length; i++)
                {
                    if (this.rows[i].mkClass == mkClass && this.rows[i].yerkesClass == yerkesClass)
                    {
                        countFound++;
                        absMagSumFound += this.rows[i].absMag;
                    }
                }
                if (countFound > 0)
                    return absMagSumFound / countFound;
                return FindAbsMag(mkClass);
            }

            private float FindAbsMag(SpectralClass.MKClass mkClass)
            {
                if (mkClass == SpectralClass.MKClass.None)
                    return float.NaN;
                int countFound = 0;
                float absMagSumFound = 0f;
                for (int i = 0; i < this.rows.Length; i++)
                {
                    if (this.rows[i].mkClass == mkClass)
                    {
                        countFound++;
                        absMagSumFound += this.rows[i].absMag;
                    }
                }
                if (countFound > 0)
                    return absMagSumFound / countFound;
                return float.NaN;
            }

            /// <summary>
            /// Same fallback order as FindAbsMag, except that a failed exact match falls back to
            /// the MK and extension average rather than the MK and Yerkes average.
            /// </summary>
            public float FindColorIndex(SpectralClass.MKClass mkClass, float mkClassExt, SpectralClass.YerkesClass yerkesClass)
            {
                if (mkClass == SpectralClass.MKClass.None)
                {
                    Debug.LogError("cannot find colorIndex from empty mkClass");
                    return float.NaN;
                }
                if (yerkesClass == SpectralClass.YerkesClass.None)
                    return FindColorIndex(mkClass, mkClassExt);
                if (float.IsNaN(mkClassExt))
                    return FindColorIndex(mkClass, yerkesClass);
                for (int i = 0; i < this.rows.Length; i++)
                {
                    if (this.rows[i].mkClass == mkClass && this.rows[i].mkClassExt == mkClassExt && this.rows[i].yerkesClass == yerkesClass)
                        return this.rows[i].colorIndex;
                }
                return FindColorIndex(mkClass, mkClassExt);
            }

            private float FindColorIndex(SpectralClass.MKClass mkClass, float mkClassExt)
            {
                if (mkClass == SpectralClass.MKClass.None)
                    return float.NaN;
                if (float.IsNaN(mkClassExt))
                    return FindColorIndex(mkClass);
                int countFound = 0;
                float colorIndexSumFound = 0f;
                for (int i = 0; i < this.rows.Length; i++)
                {
                    if (this.rows[i].mkClass == mkClass && this.rows[i].mkClassExt == mkClassExt)
                    {
                        countFound++;
                        colorIndexSumFound += this.rows[i].colorIndex;
                    }
                }
                if (countFound > 0)
                    return colorIndexSumFound / countFound;
                return FindColorIndex(mkClass);
            }

            private float FindColorIndex(SpectralClass.MKClass mkClass, SpectralClass.YerkesClass yerkesClass)
            {
                if (mkClass == SpectralClass.MKClass.None)
                    return float.NaN;
                if (yerkesClass == SpectralClass.YerkesClass.None)
                    return FindColorIndex(mkClass);
                int countFound = 0;
                float colorIndexSumFound = 0f;
                for (int i = 0; i < this.rows.Length; i++)
                {
                    if (this.rows[i].mkClass == mkClass && this.rows[i].yerkesClass == yerkesClass)
                    {
                        countFound++;
                        colorIndexSumFound += this.rows[i].colorIndex;
                    }
                }
                if (countFound > 0)
                    return colorIndexSumFound / countFound;
                return FindColorIndex(mkClass);
            }

            private float FindColorIndex(SpectralClass.MKClass mkClass)
            {
                if (mkClass == SpectralClass.MKClass.None)
                    return float.NaN;
                int countFound = 0;
                float colorIndexSumFound = 0f;
                for (int i = 0; i < this.rows.Length; i++)
                {
                    if (this.rows[i].mkClass == mkClass)
                    {
                        countFound++;
                        colorIndexSumFound += this.rows[i].colorIndex;
                    }
                }
                if (countFound > 0)
                    return colorIndexSumFound / countFound;
                return float.NaN;
            }

            /// <summary>
            /// Exact lookup only. All three keys must be set, which the outer FindRadiusRatio
            /// ensures through HasAllClasses before calling.
            /// </summary>
            public float FindRadiusRatio(SpectralClass.MKClass mkClass, float mkClassExt, SpectralClass.YerkesClass yerkesClass)
            {
                if (mkClass == SpectralClass.MKClass.None || float.IsNaN(mkClassExt) || yerkesClass == SpectralClass.YerkesClass.None)
                {
                    Debug.LogError("cannot find radiusRatio from empty mkClass, empty mkClassExt, or empty yerkesClass");
                    return float.NaN;
                }
                for (int i = 0; i < this.rows.Length; i++)
                {
                    if (this.rows[i].mkClass == mkClass && this.rows[i].mkClassExt == mkClassExt && this.rows[i].yerkesClass == yerkesClass)
                        return this.rows[i].radiusRatio;
                }
                return float.NaN;
            }

            /// <summary>
            /// Same exact-only rule as FindRadiusRatio, returning massRatio.
            /// </summary>
            public float FindMassRatio(SpectralClass.MKClass mkClass, float mkClassExt, SpectralClass.YerkesClass yerkesClass)
            {
                if (mkClass == SpectralClass.MKClass.None || float.IsNaN(mkClassExt) || yerkesClass == SpectralClass.YerkesClass.None)
                {
                    Debug.LogError("cannot find massRatio from empty mkClass, empty mkClassExt, or empty yerkesClass");
                    return float.NaN;
                }
                for (int i = 0; i < this.rows.Length; i++)
                {
                    if (this.rows[i].mkClass == mkClass && this.rows[i].mkClassExt == mkClassExt && this.rows[i].yerkesClass == yerkesClass)
                        return this.rows[i].massRatio;
                }
                return float.NaN;
            }

            [System.Serializable]
            public class Row
            {
                public SpectralClass.MKClass mkClass;
                /// <summary>
                /// NaN marks a row without an extension. NaN never equals another value, so such
                /// rows never match extension-specific lookups.
                /// </summary>
                public float mkClassExt = float.NaN;
                public SpectralClass.YerkesClass yerkesClass;
                public float colorIndex;
                public float temperatureK;

                public float radiusRatio;
                public float massRatio;
                public float luminosityRatio;
                public float absMag;
            }
        }
    }
}
