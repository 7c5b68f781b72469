using System;
using System.Collections.Generic;
using System.Linq;

namespace Dramevio.Utils.Select
{
    public static class SelectUtils
    {
        public enum Policy
        {
            Random,
            First
        }

        public static T Select<T>(this List<T> list, Policy policy)
        {
            return Select((IList<T>)list, item => true, policy);
        }

        public static T Select<T>(IList<T> list, Func<T, bool> predicate, Policy policy)
        {
            var candidates = list.Where(predicate).ToList();
            if (candidates.Count == 0)
                return default(T);
            return policy == Policy.First ? candidates[0] : candidates[UnityEngine.Random.Range(0, candidates.Count)];
        }
    }
}
