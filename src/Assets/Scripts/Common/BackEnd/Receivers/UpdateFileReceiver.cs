/*
 * Downloads an application update file from the given URL to the given save path under the fixed
 * resource name "app-update".
 */
namespace Dramevio.Common.DataManagment.Receivers
{
    public class UpdateFileReceiver : ResourceReceiver
    {
        public UpdateFileReceiver(string url, string savePath)
            : base("app-update", url, ResourceType.Unsupported, savePath)
        {
        }
    }
}
