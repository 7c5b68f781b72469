using System;

namespace Dramevio.Common.Utils
{
    /// <summary>
    /// Serializable object interface
    /// </summary>
    public interface ISerializable
    {
        /// <summary>
        /// Gets the serialized content
        /// </summary>
        /// <returns></returns>
        string GetSerialized();

        /// <summary>
        /// Sets the serialized content
        /// </summary>
        /// <param name="serialized"></param>
        void SetSerialized(string serialized);
    }
}
