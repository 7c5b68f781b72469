using System;

namespace Dramevio.Core.Video
{
    /// <summary>
    /// Serializable object interface
    /// </summary>
    /// <typeparam name="T">Data tupe of serialized settings</typeparam>
    public interface ISerializable<T> where T : new()

    {
        /// <summary>
        /// Gets the serialized content
        /// </summary>
        /// <returns>The serialized content</returns>
        T GetSerialized();

        /// <summary>
        /// Sets the serialized content
        /// </summary>
        /// <param name="data">serialized content</param>
        void SetSerialized(T data);
    }
}
