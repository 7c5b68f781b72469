/*
 * Downloads a generated dashboard report file from the report host and stores it under the
 * persistent data path, using saveName as the file name. The base ResourceReceiver gets a URL
 * built from the report host, the user id and reportId. This class points the cache path, the
 * cache check and saving at that local file.
 */
using UnityEngine;
using System.IO;

using BestHTTP;
using Dramevio.Common.Resources;

namespace Dramevio.Common.DataManagment.Receivers
{
    public class DashboardReportResourceReceiver : ResourceReceiver
    {
        private const string _URL_FORMAT = "/reportServices/getReportFile.jsp?userId={0}&fileName={1}";

        private string _url;
        
        /// <summary>
        /// saveName becomes the local file name and reportId the fileName query value. For example,
        /// with user id 42 and reportId r1 the URL ends in
        /// getReportFile.jsp?userId=42&amp;fileName=r1.
        /// </summary>
        public DashboardReportResourceReceiver (string saveName, string reportId) :
            base(saveName, string.Format(UnitySingleton<App>.Instance.ServerInfo.reportHost + _URL_FORMAT, Dramevio.Core.AppSettings.Instance.AuthSettings.UserID, reportId), ResourceType.Unsupported, null)
        {
            _url = saveName;
        }

        protected override string GetWWWCachePath 
        {
            get
            {
                return "file://" + FileCachePath;
            }
        }
        
        public override bool IsCached
        {
            get
            {
                return File.Exists(FileCachePath);
            }
        }

        public string FileCachePath
        {
            get
            {
                return DramevioFileUtils.PersistentDataPath + "/" + _url;
            }
        }

        protected override Dramevio.Common.Resources.Resource CreateResource(HTTPResponse response)
        {
            // The HTTP response is not read here; the resource is built from the descriptor's key
            // and path alone.
            Resource resource = Resource.CreateResource(_descriptor.key, _descriptor.path);
            return resource;
        }

        protected override void SaveToCache(byte[] response)
        {
            GenerateNewFile(null, FileCachePath, response);
        }
    }
}
