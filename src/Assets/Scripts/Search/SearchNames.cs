/*
 * Fuzzy search over body, constellation and star names. Each group maps an id to a pair of
 * lowercased, trimmed names and lazily fills that map on first use. Search clears one shared
 * ResultRange of the requested size, lets each group offer matches within an edit-distance limit,
 * and sorts the kept results best first. Ranking uses a DistMatch, which is an edit distance from
 * Levenshtein.DistAdv with ties broken by a count of shared characters. A localization event
 * refreshes the second name of bodies and constellations.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class SearchNames : MonoBehaviour
{
    public static SearchNames A;
    [NonSerialized] public BodiesGroup bodies = new BodiesGroup();
    [NonSerialized] public ConstellationsGroup constellations = new ConstellationsGroup();
    [NonSerialized] public StarsGroup stars = new StarsGroup();
    [NonSerialized] public ResultRange results = new ResultRange();

    /// <summary>
    /// The static instance is set when the component is constructed, so A points at the latest
    /// instance created.
    /// </summary>
    public SearchNames() { A = this; }

    void Awake()
    {
        I2.Loc.LocalizationManager.OnLocalizeEvent += UpdateLocalizedNames;
        UpdateLocalizedNames();
    }

    public Result[] Search(string name, int size = 1)
    {
        results.Clear(size);
        // Queries of zero or one character return the cleared array: size entries, all of
        // Type.None.
        if (name.Length <= 1) return results.results;
        bodies.Search(name, results);
        constellations.Search(name, results);
        stars.Search(name, results);
        results.Sort();
        return results.results;
    }

    private void UpdateLocalizedNames()
    {
        bodies.UpdateLocalizedNames();
        constellations.UpdateLocalizedNames();
    }

    public class BodiesGroup : ResultGroup
    {
        public BodiesGroup() : base(Result.Type.Body) { }

        protected override void Init()
        {
            if (initDone) return;
            base.Init();
            // Slot 0 holds the body's own name, and slot 1 is filled later with its localized
            // topic.
            foreach (var body in Control.A.solarSystem.Bodies) names.Add(body.id, new string[] { body.name.ToLower().Trim(), "" });
        }
        public override void UpdateLocalizedNames()
        {
            Init();
            foreach (var key in names.Keys) names[key][1] = Control.A.solarSystem.GetBodyTopic(key).ToLower().Trim();

            this.disableNamesKey = -1;
            // With the language code "en", slot 0 is skipped in matching, so only the localized
            // name counts.
            if (I2.Loc.LocalizationManager.CurrentLanguageCode == "en") this.disableNamesKey = 0;
        }
    }

    public class ConstellationsGroup : ResultGroup
    {
        public ConstellationsGroup() : base(Result.Type.Constellation) { }

        protected override void Init()
        {
            if (initDone) return;
            base.Init();
            foreach (var constellation in StarsList.Constellations)
            {
                names.Add(constellation.id, new string[] { constellation.nameLatin.ToLower().Trim(), "" });
            }
        }

        public override void UpdateLocalizedNames()
        {
            Init();
            foreach (var key in names.Keys)
            {
                var constellation = StarsList.Constellations[key];
                names[key][1] = constellation.GetNameLocalized().ToLower().Trim();
            }
        }
    }

    public class StarsGroup : ResultGroup
    {
        public StarsGroup() : base(Result.Type.Star) { }

        protected override void Init()
        {
            if (initDone) return;
            base.Init();
            foreach (var upperKey in StarsList.StarKeysNamedBayer)
            {
                string name = StarsList.Stars[upperKey].Name;
                string switchName = StarsList.Stars[upperKey].NameBayerSimple;
                // A star enters only if it has a proper name or a simple Bayer name. A missing one
                // becomes "", which matching skips.
                if (string.IsNullOrEmpty(name) && string.IsNullOrEmpty(switchName)) continue;
                names.Add(upperKey, new string[] { (name ?? "").ToLower().Trim(), (switchName ?? "").ToLower().Trim() });
            }
        }
    }

    public class ResultGroup : ResultRange
    {
        public Result.Type type;
        /// <summary>
        /// Each value is a pair of names for one id. The key is the body id, the constellation id,
        /// or the star key.
        /// </summary>
        public Dictionary<int, string[]> names;
        protected bool initDone;
        public int disableNamesKey = -1;

        public ResultGroup(Result.Type _type)
        {
            type = _type;
        }

        protected virtual void Init()
        {
            // Derived Init methods test initDone first and call this before filling, because this
            // is where the dictionary is created. The fill therefore runs only once.
            if (initDone) return;
            initDone = true;
            names = new Dictionary<int, string[]>();
        }

        public virtual void UpdateLocalizedNames() { }

        public void Search(string name, int size = 1)
        {
            Init();
            Clear(size);
            Search(name, this);
            Sort();
        }

        public void Search(string name, ResultRange results)
        {
            name = name.ToLower().Trim();
            if (string.IsNullOrEmpty(name)) return;
            // A name matches only if its edit distance is at most half the query length, rounded
            // up. For example, "sirus" allows 3. The match part of the bound is 0, and
            // shared-character counts are never negative, so only the distance limits the result.
            DistMatch distMax = new DistMatch(Mathf.CeilToInt(name.Length * 0.5f), 0);

            Init();
            DistMatch dist;
            foreach (var key in names.Keys)
            {
                dist = MinDistFromMultipleNames(name, names[key]);
                if (dist != DistMatch.NoMatch && dist <= distMax)
                    results.Check(dist, key, type);
            }
        }

        /// <summary>
        /// Returns the best distance among the allowed, non-empty names. On a tie, the name sharing
        /// more characters with the query wins: two names at distance 2 sharing 3 and 4 characters
        /// pick the second. The shared count is computed lazily, only when a tie or the final
        /// result needs it.
        /// </summary>
        private DistMatch MinDistFromMultipleNames(string name, string[] compareNames)
        {
            if (string.IsNullOrEmpty(name)) return DistMatch.NoMatch;
            int minDistKey = -1;
            int minDist = -1;
            int match = -1;

            for (int i = 0; i < compareNames.Length; i++)
            {
                if (disableNamesKey == i) continue;
                if (string.IsNullOrEmpty(compareNames[i])) continue;

                int distNow = Levenshtein.DistAdv(name, compareNames[i]);
                if (minDistKey == -1 || minDist > distNow)
                {
                    minDistKey = i;
                    minDist = distNow;
                    match = -1;
                }
                else if (minDist == distNow)
                {
                    if (match == -1) match = Levenshtein.Match(name, compareNames[minDistKey]);
                    int matchNew = Levenshtein.Match(name, compareNames[i]);
                    if (match < matchNew)
                    {
                        minDistKey = i;
                        minDist = distNow;
                        match = matchNew;
                    }
                }
            }

            if (minDistKey == -1) return DistMatch.NoMatch;
            if (match == -1) match = Levenshtein.Match(name, compareNames[minDistKey]);

            return new DistMatch(minDist, match);
        }
    }

    public class ResultRange
    {
        public Result[] results;
        int cnt = 0;
        int distMaxKey = -1;
        DistMatch distMax;
        int distMinKey = -1;
        DistMatch distMin;

        /// <summary>
        /// Keeps the best results.Length entries offered. It tracks the index of the current worst
        /// entry so that a full array replaces in place.
        /// </summary>
        public bool Check(DistMatch _dist, int _id, Result.Type _type)
        {
            if (cnt < results.Length)
            {
                results[cnt].id = _id;
                results[cnt].dist = _dist;
                results[cnt].type = _type;
                // While the array is filling, each offer is stored and the worst and best entries
                // are updated.
                if (distMaxKey == -1 || distMax < _dist) { distMaxKey = cnt; distMax = _dist; }
                if (distMinKey == -1 || distMin > _dist) { distMinKey = cnt; distMin = _dist; }
                cnt++;
                return true;
            }
            // When the array is full, an offer worse than the current worst is rejected, and an
            // equal or better one overwrites the worst. For example, with dists 1, 4 and 2, an
            // offer of 3 replaces the 4 and becomes the new worst.
            if (_dist > distMax) return false;
            int key = distMaxKey;
            results[key].id = _id;
            results[key].dist = _dist;
            results[key].type = _type;
            if (_dist < distMin) { distMinKey = key; distMin = _dist; }
            // After a replacement, the worst entry is found again by a full scan.
            distMaxKey = 0; distMax = results[0].dist;
            for (int i = 1; i < results.Length; i++) if (results[i].dist > distMax) { distMaxKey = i; distMax = results[i].dist; }
            return true;
        }

        public void Clear(int size)
        {
            // A new array is allocated only when the size changes. Otherwise the entries are reset
            // in place.
            if (results == null || results.Length != size) results = new Result[size];
            else
            {
                for (int i = 0; i < results.Length; i++)
                {
                    results[i].id = -1;
                    results[i].dist = new DistMatch();
                    results[i].type = Result.Type.None;
                }
            }
            this.cnt = 0;
            distMinKey = -1;
            distMin = new DistMatch();
            distMaxKey = -1;
            distMax = new DistMatch();
        }

        public void Sort()
        {
            System.Array.Sort(this.results, this.CompareResult);
        }

        private int CompareResult(Result r0, Result r1)
        {
            if (r0.type == Result.Type.None && r1.type == Result.Type.None) return 0;
            // Empty (None) entries sort after real results. Real results sort ascending by
            // DistMatch, so the best comes first.
            if (r0.type != Result.Type.None && r1.type == Result.Type.None) return -1;
            if (r0.type == Result.Type.None && r1.type != Result.Type.None) return 1;
            if (r0.dist < r1.dist) return -1;
            if (r0.dist > r1.dist) return 1;
            return 0;
        }
    }

    public struct Result
    {
        public enum Type { None, Body, Star, Constellation }
        public Type type;
        public int id;
        public DistMatch dist;

        public static Result Empty { get { return new Result(Type.None, -1); } }

        public Result(Type _type = Type.None, int _id = -1)
        {
            type = _type;
            id = _id;
            dist = new DistMatch();
        }
    }

    public struct DistMatch
    {
        public int dist;
        public int match;

        public static DistMatch NoMatch { get { return new DistMatch(int.MaxValue, 0); } }

        public DistMatch(int _dist = -1, int _match = -1)
        {
            dist = _dist;
            match = _match;
        }

        public static bool operator ==(DistMatch a, DistMatch b) { if (((object)a == null) && ((object)b == null)) return true; if (((object)a == null) || ((object)b == null)) return false; return a.dist == b.dist && a.match == b.match; }
        public static bool operator !=(DistMatch a, DistMatch b) { if (((object)a == null) && ((object)b == null)) return false; if (((object)a == null) || ((object)b == null)) return true; return a.dist != b.dist || !(a.match == b.match); }
        /// <summary>
        /// Ordering treats smaller as better: a lower distance first, then, at equal distance, a
        /// higher shared-character count. So (2,5) &lt; (2,3) &lt; (3,9).
        /// </summary>
        public static bool operator >=(DistMatch a, DistMatch b) { if ((object)a == null || (object)b == null) { UnityEngine.Debug.LogError("Error comparing DistMatch >= Null"); return false; } if (a.dist != b.dist) return a.dist > b.dist; return a.match == b.match || a.match < b.match; }
        public static bool operator <=(DistMatch a, DistMatch b) { if ((object)a == null || (object)b == null) { UnityEngine.Debug.LogError("Error comparing DistMatch <= Null"); return false; }; if (a.dist != b.dist) return a.dist < b.dist; return a.match == b.match || a.match > b.match; }
        public static bool operator >(DistMatch a, DistMatch b) { if ((object)a == null || (object)b == null) { UnityEngine.Debug.LogError("Error comparing DistMatch > Null"); return false; }; if (a.dist != b.dist) return a.dist > b.dist; return a.match != b.match && a.match < b.match; }
        public static bool operator <(DistMatch a, DistMatch b) { if ((object)a == null || (object)b == null) { UnityEngine.Debug.LogError("Error comparing DistMatch < Null"); return false; } if (a.dist != b.dist) return a.dist < b.dist; return a.match != b.match && a.match > b.match; }

        public override bool Equals(object obj) { if (obj == null) return false; if (!(obj is DistMatch)) return false; DistMatch dm = (DistMatch)obj; return dist == dm.dist && match == dm.match; }
        public bool Equals(DistMatch b) { if ((object)b == null) return false; return dist == b.dist && match == b.match; }

        /// <summary>
        /// The hash combines both fields, matching Equals.
        /// </summary>
        public override int GetHashCode() { return dist.GetHashCode() ^ match.GetHashCode(); }
    }

    public static class Levenshtein
    {
        static int n;
        static int m;
        static int[,] d;
        static int cost;

        /// <summary>
        /// The result is a multiset intersection size: for each distinct character, the smaller of
        /// its counts in the two strings, summed. For example, "sirius" against "sirus" gives
        /// s2+i1+r1+u1 = 5.
        /// </summary>
        public static int Match(string s, string t)
        {
            // count of same chars.
            return FindCommonElements(s, t);
        }

        private static int FindCommonElements<T>(IEnumerable<T> source, IEnumerable<T> target)
        {
            //O(T)
            var lookup = target.ToLookup(i => i);

            //O(S)
            return source
                .GroupBy(i => i)
                .Select(@group => new { group1 = @group, group2 = lookup[@group.Key] })
                //Smallest sequence should be first in the multiplying sequences.
                .SelectMany(@group => @group.group1.Count() >= @group.group2.Count() ? @group.group2 : @group.group1)
               .Count();
        }


        public static int DistAdv(string s, string t)
        {
            // When the first characters agree and the candidate is longer, only its prefix of
            // query length is compared, so "sir" against "sirius" scores 0.
            if (!string.IsNullOrEmpty(s) && !string.IsNullOrEmpty(t) && t[0] == s[0] && t.Length > s.Length) t = t.Substring(0, s.Length);
            return Dist(s, t);
        }

        public static int Dist(string s, string t)
        {

            // Dynamic programming: d[i,j] is the edit distance between the first i characters of s
            // and the first j of t. Insertion, deletion and substitution each cost 1, so "sirus"
            // against "sirius" gives 1. The arrays and counters are static and reused by every
            // call.
            n = s.Length;
            m = t.Length;
            d = new int[n + 1, m + 1];

            // Step 1
            if (n == 0)
            {
                return m;
            }

            if (m == 0)
            {
                return n;
            }

            // Step 2
            for (int i = 0; i <= n; d[i, 0] = i++)
            {
            }

            for (int j = 0; j <= m; d[0, j] = j++)
            {
            }

            // Step 3
            for (int i = 1; i <= n; i++)
            {
                //Step 4
                for (int j = 1; j <= m; j++)
                {
                    // Step 5
                    cost = (t.Substring(j - 1, 1) == s.Substring(i - 1, 1) ? 0 : 1);

                    // Step 6
                    d[i, j] = Math.Min(Math.Min(d[i - 1, j] + 1, d[i, j - 1] + 1), d[i - 1, j - 1] + cost);
                }
            }
            // Step 7
            return d[n, m];
        }
    }
}
