public interface IObjectDoneMarker
{
    void MarkDone();
    void MarkUndone();
}
