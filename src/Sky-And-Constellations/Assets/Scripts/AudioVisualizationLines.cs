/*
 * Draws a bar spectrum of the playing music from a pool of column objects spread across this
 * RectTransform's width. Each frame Update makes sure the sample buffer matches the chosen length
 * and calls UpdateLayout when the width, line or gap size, power curve or buffer changes.
 * UpdateLayout lays out the columns and gives each one an inclusive last sample index.
 * UpdateColumns then reads the spectrum, averages each column's run of samples and sets its height
 * and colour. The buffer must exist before UpdateLayout runs, which Update ensures by allocating
 * it first.
 */
using UnityEngine;
using System.Collections.Generic;
using com.kleberswf.lib.core;



public class AudioVisualizationLines : MonoBehaviour {

    /// <summary>
    /// Active columns in left-to-right order; index i here matches columnSampleKeyFinish[i].
    /// </summary>
    List<RectTransform> columns = new List<RectTransform>();
    /// <summary>
    /// Deactivated columns kept for reuse by GetColumn; only ClearColumnsAndPools destroys them.
    /// </summary>
    List<RectTransform> columnsPool = new List<RectTransform>();

    /// <summary>
    /// Hides every active column and moves it to the pool without destroying it, leaving no active
    /// columns.
    /// </summary>
    public void ClearColumns() {

        foreach (var c in columns) {
            c.gameObject.SetActive(false);
            columnsPool.Add(c);
        }
        columns.Clear();
    }

    /// <summary>
    /// Destroys both active and pooled columns at once and empties both lists, so the next
    /// GetColumn instantiates fresh prefabs.
    /// </summary>
    public void ClearColumnsAndPools() {
        for (int i = columns.Count - 1; i >= 0; i--)
            DestroyImmediate(columns[i].gameObject);

        for (int i = columnsPool.Count - 1; i >= 0; i--)
            DestroyImmediate(columnsPool[i].gameObject);

        columns.Clear();
        columnsPool.Clear();

    }

    /// <summary>
    /// Takes the first pooled column if there is one, otherwise instantiates columnPrefab, names it
    /// after the current active count and parents it here with its local layout kept. Either way
    /// the column is activated and appended to columns, so call order sets left-to-right order.
    /// </summary>
    RectTransform GetColumn() {

        RectTransform c = null;

        if (columnsPool.Count > 0) {
            c = columnsPool[0];
            columnsPool.RemoveAt(0);
        } else {
            GameObject go = Instantiate(columnPrefab);

            c = go.GetComponent<RectTransform>();
            c.name = "column_" + columns.Count.ToString();

            c.SetParent(transform, false);
        }
        c.gameObject.SetActive(true);

        columns.Add(c);

        return c;
    }


    /// <summary>
    /// widthLine and widthGap drive the column count in UpdateLayout; the default gap of -1 makes
    /// each step 3 units with a line width of 4.
    /// </summary>
    public float widthLine = 4;
    public float widthGap = -1;
    /// <summary>
    /// The *Last fields cache the settings the current layout was built from; starting at -1 forces
    /// a layout on the first Update.
    /// </summary>
    float widthLineLast = -1;
    float widthGapLast = -1;
    public GameObject columnPrefab;
    /// <summary>
    /// Spectrum buffer filled by GetSpectrumData; its length comes from
    /// samplesLengths[samplesLengthKey] and it is allocated in Update.
    /// </summary>
    float[] samples;
    /// <summary>
    /// Column heights are vertical scales kept within scaleYLineMin..scaleYLineMax; reduceScaleYPS
    /// is the most a column may shrink per second.
    /// </summary>
    public float scaleYLineMin = 0.025f;
    public float scaleYLineMax = 1.5f;
    public float reduceScaleYPS = 2;

    float widthRectLast = -1;

    /// <summary>
    /// Multiplies the averaged band together with Time.deltaTime to get the height above the
    /// minimum.
    /// </summary>
    public float scaleBand = 3000;

    public Color lineColorFrom = new Color(1, 165f / 255f, 0);
    public Color lineColorTo = new Color(1, 100f / 255f, 0);

    /// <summary>
    /// Buffer sizes to choose from, all powers of two as Unity's GetSpectrumData requires.
    /// </summary>
    int[] samplesLengths = { 128, 256, 512, 1024 };
    /// <summary>
    /// Index into samplesLengths; Update clamps it into 0..3.
    /// </summary>
    public int samplesLengthKey = 3;
    /// <summary>
    /// Exponent of the curve that maps columns to sample indices; values above 1 give left columns
    /// few samples and right columns many.
    /// </summary>
    public float samplesRangePow = 4;
    float samplesRangePowLast = -1;

    /// <summary>
    /// Inclusive last sample index of each column; a column's run starts just after the previous
    /// column's run ends.
    /// </summary>
    List<int> columnSampleKeyFinish = new List<int>();

    /// <summary>
    /// Rebuilds all columns for the current width and settings and resets their heights to the
    /// minimum; samples must already be allocated.
    /// </summary>
    public void UpdateLayout() {

        ClearColumns();

        float rectWidthFull = GetComponent<RectTransform>().rect.width;

        //stretch mode
        //columns are a well-fitting fraction of the width: i.e. spacing + line is columnWidthFull
        int columnCount = Mathf.RoundToInt((rectWidthFull + widthGap) / (widthLine + widthGap));
        //layout the columns so they line up with edges, making column width slightly differnet if needed
        //columnWidthFull: enough so that the widths+gaps perfectly fit in the total width
        float columnWidthFull = (rectWidthFull + widthGap) / columnCount;
        //columnGapWidth: the width of "air" between lines
        float columnGapWidth = columnWidthFull - widthGap;

        float lineWidth = widthLine;


        // Columns are placed from x = 0 in anchored coordinates, one step of columnWidthFull
        // apart.
        float xOffset = 0;

        for (int i = 0; i < columnCount; i++) {
            RectTransform c = GetColumn();
            c.anchoredPosition = new Vector2(xOffset, c.anchoredPosition.y);
            c.sizeDelta = new Vector2(columnGapWidth, c.sizeDelta.y);
            c.localScale = new Vector3(1, scaleYLineMin, 1);
            xOffset += columnWidthFull;
        }




        columnSampleKeyFinish.Clear();
        int keyFinishPrev = 0;
        for (int i = 0; i < columns.Count; i++) {
            // Example with 100 columns, 1024 samples and power 4: column 50 gets round((50/99)^4 *
            // 1023) = 67, and column 0 gets 0.
            int keyFinish = Mathf.RoundToInt(Mathf.Pow((float)i / (columns.Count-1), samplesRangePow) * (samples.Length - 1));
            // Early columns can round to an index already used; this bumps the column to one past
            // the previous end, capped at the last sample. Columns after the cap get an empty run
            // and a band of zero.
            if (keyFinish < keyFinishPrev)
                keyFinish = Mathf.Min(keyFinishPrev, samples.Length - 1);
            columnSampleKeyFinish.Add(keyFinish);
            keyFinishPrev = keyFinish + 1;
        }



    }

    /// <summary>
    /// Reads the music spectrum and sets each column's height and colour; columnSampleKeyFinish
    /// must match columns, as UpdateLayout ensures.
    /// </summary>
    public void UpdateColumns() {
        // Fills samples from channel 0 using a Blackman window.
        Singleton<AudioManager>.Instance.music.source.GetSpectrumData(samples, 0, FFTWindow.Blackman);

        //this is the sample band used in that column
        int keyBand = 0;

        // keyBand runs across all columns, so each column continues from where the previous one
        // stopped.
        for (int i = 0; i < columns.Count; i++) {
            
            RectTransform c = columns[i];
            //find average of sample band
            float band = 0;
            //get sample key (based on power curve+more trebble)
            int keyFinish = columnSampleKeyFinish[i];

            for (int j = keyBand; j <= keyFinish; j++) {
                // Each sample is weighted by its position plus one, which raises higher
                // frequencies.
                band += samples[j] * (keyBand + 1);//trebble in curve
                keyBand++;
            }
            // keyBand now counts all samples consumed up to this column, not only this column's.
            band /= keyBand;
            
            

            // Example: band 0.001, scaleBand 3000, deltaTime 1/60 gives 0.025 + 0.05 = 0.075.
            float scaleYLineTarget = scaleYLineMin + band * scaleBand * Time.deltaTime;
            if (scaleYLineTarget > scaleYLineMax)
                scaleYLineTarget = scaleYLineMax;


            //calculate vertical scale

            //increases are immediate, but decreases are not
            float scaleYLineLast = c.transform.localScale.y;
            // Rising takes effect at once; falling is limited, so with reduceScaleYPS 2 at 60 fps
            // a column drops at most about 0.033 per frame.
            if (scaleYLineTarget < scaleYLineLast) {
                float scaleYLineReduceLimit = scaleYLineLast - Time.deltaTime * reduceScaleYPS;
                if (scaleYLineTarget < scaleYLineReduceLimit)
                    scaleYLineTarget = scaleYLineReduceLimit;
            }


            c.transform.localScale = new Vector3(1, scaleYLineTarget, 1);

            // The lerp factor is 0 at the minimum height and 1 at the maximum.
            c.GetComponent<UnityEngine.UI.Image>().color = Color.Lerp(lineColorFrom, lineColorTo, (scaleYLineTarget - scaleYLineMin) / (scaleYLineMax - scaleYLineMin));
        }

    }



    /// <summary>
    /// Keeps the buffer and layout in step with the inspector values and the rect size, then
    /// updates the bars while a song is set.
    /// </summary>
    void Update() {

        float rectWidthFull = GetComponent<RectTransform>().rect.width;

        bool samplesReset = samples == null;
        
        // The key is clamped only when a buffer already exists; a first allocation with an
        // out-of-range key would index outside samplesLengths.
        if(!samplesReset) {
            if (samplesLengthKey < 0)
                samplesLengthKey = 0;
            else if (samplesLengthKey >= samplesLengths.Length)
                samplesLengthKey = samplesLengths.Length - 1;
            if (samples.Length != samplesLengths[samplesLengthKey])
                samplesReset = true;
        }

        // A new buffer also forces a relayout below, since the sample indices depend on its
        // length.
        if (samplesReset)
            samples = new float[samplesLengths[samplesLengthKey]];


        //if width changes or line count changes
        if (widthRectLast != rectWidthFull || widthLineLast != widthLine || widthGapLast != widthGap || samplesRangePowLast != samplesRangePow || samplesReset) {

            this.widthRectLast = rectWidthFull;
            this.widthLineLast = widthLine;
            this.widthGapLast = widthGap;
            this.samplesRangePowLast = samplesRangePow;
            UpdateLayout();
        }


        // With no song the bars keep their last heights.
        if (Singleton<AudioManager>.Instance.music.song != null)
            UpdateColumns();

        




    }
}
