namespace Preschool.Utils.EndlessEnumerator
{
    public class SingleItemEndlessEnumerator<T> : EndlessEnumerator<T>
    {
        public SingleItemEndlessEnumerator(T item)
        {
            Item = item;
        }

        public T Item { get; private set; }

        public override T GetNext()
        {
            return Item;
        }
    }
}
