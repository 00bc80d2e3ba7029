using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public partial class SearchNames
{
    public static class Levenshtein
    {
        static int n;
        static int m;
        static int[,] d;
        static int cost;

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
            if (!string.IsNullOrEmpty(s) && !string.IsNullOrEmpty(t) && t[0] == s[0] && t.Length > s.Length) t = t.Substring(0, s.Length);
            return Dist(s, t);
        }

        public static int Dist(string s, string t)
        {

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
