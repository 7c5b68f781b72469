namespace Preschool.Utils.EndlessEnumerator
{
    /// <summary>A named set of items handed out one after another without end (fox phrase sets).</summary>
    public abstract class EndlessEnumerator<T>
    {
        public string Name { get; set; }

        public abstract T GetNext();
    }
}
