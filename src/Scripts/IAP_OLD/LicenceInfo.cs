namespace Dramevio.PreSchool
{
    public class LicenceInfo
    {
        public bool isAvailable;
        public string optionId;
        public string duration;
        public string price;
        public string venderId;
        public string productId;
    }
}
