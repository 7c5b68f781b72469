/*
 * Gives each MonoBehaviour subclass one scene instance, found in the scene or created on demand.
 */
using UnityEngine;

public abstract class UnitySingleton<T> : MonoBehaviour where T : UnitySingleton<T>
{
    private static T _instance;

    protected UnitySingleton()
    { }

    public static T Instance
    {
        get
        {
            // Unity's == treats a destroyed object as null, so a destroyed instance is looked up
            // or created again.
            if (_instance == null)
                CreateIfNotExists();

            return _instance;
        }
    }

    public static void CreateIfNotExists()
    {
        if (_instance != null)
            return;

        var type = typeof(T);

        _instance = FindObjectOfType(type) as T;

        if (_instance != null)
            return;

        // The new GameObject is created with T already attached.
        _instance = new GameObject("(singleton) " + type.Name, type).GetComponent<T>();
    }

    public static bool Exists
    {
        get { return _instance != null; }
    }

    protected virtual void OnAwake()
    {
    }

    protected virtual void Awake()
    {
        // A later duplicate's Awake does not replace the first instance.
        if (_instance == null)
            _instance = this as T;

        // Subclasses put their setup in OnAwake; an Awake override must call base.
        OnAwake();
    }

    protected virtual void OnApplicationQuit()
    {
        _instance = null;
    }
}
