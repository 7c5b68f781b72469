public enum ResourceType
{
    Unsupported,
    Object,
    Audio,
    Texture,
    Text,
    Video
}
