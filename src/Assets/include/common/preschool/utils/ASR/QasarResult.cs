namespace DorneRen
{
    /// <summary>The speech server's rating of one phrase: score 0-100 and the URL where it keeps the recording.</summary>
    public class QasarResult
    {
        public string word;
        public float score;
        public string url;
    }
}
