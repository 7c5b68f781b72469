/*
 * Resolves a type name to a Type, first through Type.GetType and then by searching every loaded
 * assembly. It returns null when nothing matches.
 */
using System;
using System.Reflection;

public static class TypeUtils
{
    public static Type GetType(string typeName)
    {
        var type = Type.GetType(typeName);
        if (type != null)
        {
            return type;
        }

        var typeToSearch = !typeName.Contains(",") ? typeName : typeName.Substring(0, typeName.IndexOf(',')); // Only searching namespace and typename

        var assemblies = AppDomain.CurrentDomain.GetAssemblies();


        foreach (Assembly a in assemblies)
        {
            if (object.ReferenceEquals(a, null))
                continue;

            // Case-insensitive and non-throwing; the first assembly with a match wins.
            type = a.GetType(typeToSearch, false, true);
            if (!object.ReferenceEquals(type, null))
            {
                return type;
            }
        }

        return type;
    }
}
