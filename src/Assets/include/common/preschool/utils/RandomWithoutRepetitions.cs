using System.Collections.Generic;
using System.Linq;

namespace Dramevio.Utils.Random
{
    /// <summary>Random ints in [min, max) that repeat none of the last <c>memory</c> values given.</summary>
    public class RandomWithoutRepetitions
    {
        private readonly int _min;
        private readonly int _max;
        private readonly int _memory;
        private readonly Queue<int> _last = new Queue<int>();

        public RandomWithoutRepetitions(int min, int max, int memory)
        {
            _min = min;
            _max = max;
            _memory = System.Math.Min(memory, max - min - 1);
        }

        public int Next()
        {
            var free = Enumerable.Range(_min, _max - _min).Where(v => !_last.Contains(v)).ToList();
            int value = free[UnityEngine.Random.Range(0, free.Count)];
            _last.Enqueue(value);
            while (_last.Count > _memory)
                _last.Dequeue();
            return value;
        }
    }
}
