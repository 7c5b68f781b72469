namespace Preschool.Utils.EndlessEnumerator
{
    public class OrderedEndlessEnumerator<T> : EndlessEnumerator<T>
    {
        private int _next;

        public OrderedEndlessEnumerator(T[] items)
        {
            Items = items;
        }

        public T[] Items { get; private set; }

        public override T GetNext()
        {
            T item = Items[_next];
            _next = (_next + 1) % Items.Length;
            return item;
        }
    }
}
