using System.Collections.Generic;
using System.Linq;

namespace Dramevio.Utils.Collection
{
    public static class CollectionExtensions
    {
        public static T SelectRandom<T>(this IEnumerable<T> source)
        {
            var list = source.ToList();
            return list.Count == 0 ? default(T) : list[UnityEngine.Random.Range(0, list.Count)];
        }
    }
}
