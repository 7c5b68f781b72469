/*
 * Converts subtitles between a start-and-duration form and a serializable start-and-end form. It
 * also finds the caption to show at a given time. Subtitles maps each item one to one in both
 * directions.
 */
using System;

namespace Dramevio.Core.Video
{
    public class Subtitle : ISerializable<SubtitleModel>
    {
        public float starttime { get; set; }
        public float duration { get; set; }
        public string text { get; set; }

        public SubtitleModel GetSerialized()
        {
            var serialized = new SubtitleModel();
            // Example: starttime 3 and duration 2 give start 3 and end 5; SetSerialized reverses
            // this.
            serialized.end = starttime + duration;
            serialized.start = starttime;
            // id is not set here, so it stays -1 from the constructor.
            serialized.text = text;
            return serialized;
        }

        public void SetSerialized(SubtitleModel serialized)
        {
            starttime = serialized.start;
            duration = serialized.end - serialized.start;
            text = serialized.text;
        }
    }


    [Serializable]
    public class SubtitleModel
    {
        public int id;
        public float start;
        public float end;
        public string text;

        public SubtitleModel()
        {
            // -1 marks a model with no id; start and end 0 give a zero Duration.
            id = -1;
            start = 0;
            end = 0;
            text = string.Empty;
        }

        public float Duration { get { return end - start; } }
    }

    public class Subtitles : ISerializable<SubtitlesModel>
    {
        public string clipKey { get; set; }
        public string language { get; set; }
        public Subtitle[] items { get; set; }

        public SubtitlesModel GetSerialized()
        {
            // items must be non-null; an empty array gives an empty subs array.
            SubtitleModel[] serialziedItems = new SubtitleModel[items.Length];
            for (int i = 0; i < items.Length; ++i)
            {
                serialziedItems[i] = items[i].GetSerialized();
            }

            var serialized = new SubtitlesModel();
            serialized.language = language;
            serialized.clipKey = clipKey;
            serialized.subs = serialziedItems;
            return serialized;
        }

        public void SetSerialized(SubtitlesModel serialized)
        {
            clipKey = serialized.clipKey;
            language = serialized.language;
            // subs must be non-null; the constructor defaults it to an empty array.
            items = new Subtitle[serialized.subs.Length];

            for (int i = 0; i < items.Length; ++i)
            {
                items[i] = new Subtitle();
                items[i].SetSerialized(serialized.subs[i]);
            }
        }
    }

    [Serializable]
    public class SubtitlesModel
    {
        public string clipKey;
        public string language;
        public SubtitleModel[] subs;

        public SubtitlesModel()
        {
            // An empty array, not null, so GetActualSub on a new model returns null.
            subs = new SubtitleModel[0];
        }

        public SubtitleModel GetActualSub(float progress)
        {
            // Linear scan: the first overlapping caption wins.
            for (int i = 0; i < subs.Length; ++i)
            {
                // Both bounds are strict, so for a caption from 1 to 4, times 1 and 4 return null.
                if (subs[i].start < progress && subs[i].end > progress)
                {
                    return subs[i];
                }
            }
            return null;
        }
    }
}
