/*
 * Extension method that runs an Action only when it is non-null.
 */
using System;

namespace Dramevio.PreSchool.Utils
{
    public static class NullCheckUtils
    {
        public static void InvokeIfNotNull(this Action action)
        {
            if(action != null)
                action();
        }
    }
}
