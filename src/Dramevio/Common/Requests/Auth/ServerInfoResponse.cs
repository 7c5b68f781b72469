/*
 * Shapes the server-info reply: ServerInfoResponse wraps one ServerInfoResponseData holding host
 * addresses, partner and default-language settings, the language list and image folder settings.
 * Every field starts as an empty string or an empty object or list. A reply missing a field
 * therefore leaves an empty value instead of null. ToString serializes the whole reply through the
 * shared Json helper.
 */
using System;
using System.Collections.Generic;
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Utils;

namespace Dramevio.Common.Requests.Auth
{
	[Serializable]
    public class ServerInfoResponseData : DataResponse
    {
	    public class LanguageData
	    {
		    public string name   = string.Empty;
		    public string locale = string.Empty;
	    }

	    public class ImageFolders
	    {
		    public string topicImagesFolder2 = string.Empty;
		    public string topicImagesType2 = string.Empty;
		    public string assetTPIconsFolder = string.Empty;
	    }

		public string Id    = string.Empty;
	    public string Name    = string.Empty;
	    public string Partner = string.Empty;
	    public string apiHost = string.Empty;
	    public string videoHost = string.Empty;
	    public string qasarHost = string.Empty;
	    public string mediaHost = string.Empty;
	    public string qasarURL = string.Empty;
	    /// <summary>
	    /// isDefault is kept as a string rather than a bool, so callers compare its text.
	    /// </summary>
	    public string isDefault = string.Empty;
	    public string defaultUserLanguage = string.Empty;
	    
	    public List<LanguageData> languages = new List<LanguageData>();
	    public ImageFolders imageFolders = new ImageFolders();
    }

    public class ServerInfoResponse : DataResponse
    {
	    public ServerInfoResponseData serverInfo = new ServerInfoResponseData();

	    public override string ToString()
	    {
		    return Json.SerializeToString(this, true);
	    }
	}
}
