/// <summary>
/// Kind of a manifest resource (by its file type).
/// </summary>
public enum ResourceType
{
    Unsupported,
    Object,
    Audio,
    Texture,
    Text,
    Video
}
