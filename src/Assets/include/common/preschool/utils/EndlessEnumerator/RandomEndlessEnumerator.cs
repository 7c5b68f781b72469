using Dramevio.Utils.Random;

namespace Preschool.Utils.EndlessEnumerator
{
    public class RandomEndlessEnumerator<T> : EndlessEnumerator<T>
    {
        private RandomWithoutRepetitions _random;

        public RandomEndlessEnumerator(T[] items)
        {
            Items = items;
        }

        public T[] Items { get; private set; }

        public override T GetNext()
        {
            if (_random == null)
                _random = new RandomWithoutRepetitions(0, Items.Length, 1);
            return Items[_random.Next()];
        }
    }
}
