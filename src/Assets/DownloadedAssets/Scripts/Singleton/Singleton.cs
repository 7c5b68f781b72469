/// <summary>
/// Lazily creates one shared T through its parameterless constructor. The unlocked null check keeps
/// later reads cheap, and the lock in CreateIfNotExists stops two threads both constructing.
/// </summary>
public abstract class Singleton<T> where T : Singleton<T>, new()
{
    private static object _sync = new object();

    private static T _instance = null;

    protected Singleton()
    { }

    public static T Instance
    {
        get
        {
            if (_instance == null)
                CreateIfNotExists();

            return _instance;
        }
    }

    public static void CreateIfNotExists()
    {
        lock (_sync)
        {
            if (_instance == null)
                _instance = new T();
        }
    }

    public static bool Exists
    {
        get { return _instance != null; }
    }
}
