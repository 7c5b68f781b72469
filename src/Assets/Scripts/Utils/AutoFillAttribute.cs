/*
 * Field attribute that stores an auto-fill Method, read back through GetMethod; FindObjectOfType
 * is the only Method value.
 */
using UnityEngine;

namespace Dramevio.Utils
{
    public class AutoFillAttribute : PropertyAttribute
    {
        private readonly Method _method;

        public AutoFillAttribute(Method method)
        {
            _method = method;
        }

        public Method GetMethod()
        {
            return _method;
        }

        public enum Method
        {
            FindObjectOfType = 0,
        }
    }
}
