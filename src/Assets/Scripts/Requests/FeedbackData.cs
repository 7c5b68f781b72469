/*
 * Builds user feedback entries for the feedback request. DeviceInfo copies hardware and graphics
 * properties from UnityEngine.SystemInfo when it is constructed. ContextInfo tags an entry with an
 * app name. FeedbackData joins the user's text, the app version, that tag and a fresh DeviceInfo.
 * FeedbackReport wraps any number of FeedbackData in the list that FeedbackRequest serializes and
 * posts.
 */
using System.Collections.Generic;

namespace Dramevio.Common.Requests.Remote
{
    /// <summary>
    /// Device snapshot that is serialized with each feedback entry.
    /// </summary>
    public class DeviceInfo
    {
        #region Constructor
        /// <summary>
        /// Each value is read from SystemInfo once, here, so later changes on the device do not
        /// appear in an existing instance.
        /// </summary>
        public DeviceInfo()
        {
            operatingSystem          = UnityEngine.SystemInfo.operatingSystem;
            deviceModel              = UnityEngine.SystemInfo.deviceModel;
            graphicsDeviceName       = UnityEngine.SystemInfo.graphicsDeviceName;
            graphicsDeviceVersion    = UnityEngine.SystemInfo.graphicsDeviceVersion;
            maxTextureSize           = UnityEngine.SystemInfo.maxTextureSize;
            systemMemorySize         = UnityEngine.SystemInfo.systemMemorySize;
            graphicsMemorySize       = UnityEngine.SystemInfo.graphicsMemorySize;
            graphicsMultiThreaded    = UnityEngine.SystemInfo.graphicsMultiThreaded;
            processorCount           = UnityEngine.SystemInfo.processorCount;
            // processorName is filled from SystemInfo.processorType; the field name and the source
            // property differ.
            processorName            = UnityEngine.SystemInfo.processorType;
            supports3DTextures       = UnityEngine.SystemInfo.supports3DTextures;
            supportedRenderTargetCount = UnityEngine.SystemInfo.supportedRenderTargetCount;
        }
        #endregion

        public string operatingSystem;
        public string deviceModel;
        public string graphicsDeviceName;
        public string graphicsDeviceVersion;
        public int    maxTextureSize;
        public int    systemMemorySize;
        public int    graphicsMemorySize;
        public bool   graphicsMultiThreaded;
        public int    processorCount;
        public string processorName;
        public bool   supports3DTextures;
        public bool   supportsRenderTextures;
        public int    supportedRenderTargetCount;
    }

    /// <summary>
    /// App-name tag for a feedback entry; the two-argument FeedbackData constructor supplies
    /// "Unknown".
    /// </summary>
    public class ContextInfo
    {
        #region Constructor
        public ContextInfo(string appName)
        {
            this.appName = appName;
        }
        #endregion

        public string appName;
    }

    public class FeedbackData
    {
        #region Constructor

        /// <summary>
        ///     Creates feedback report with default context name
        /// </summary>
        /// <param name="content">User feedback itself</param>
        /// <param name="appVersion">Client application version</param>
        public FeedbackData(string content, string appVersion) : this(content, appVersion, new ContextInfo("Unknown"))
        {
        }


        /// <summary>
        ///     Creates feedback report with any context name
        /// </summary>
        /// <param name="content">User feedback itself</param>
        /// <param name="contextInfo">Context tag</param>
        /// <param name="appVersion">Version of app</param>
        public FeedbackData(string content, string appVersion, ContextInfo contextInfo)
        {
            this.content  = content;
            this.appVersion = appVersion;
            this.contextInfo = contextInfo;
            // A new DeviceInfo is built for each FeedbackData, so the device data is captured when
            // the entry is created, not when it is sent.
            deviceInfo       = new DeviceInfo();
        }

        #endregion Constructor

        public string     appVersion;
        public string     content;
        public DeviceInfo deviceInfo;
        public ContextInfo contextInfo;
    }

    /// <summary>
    /// Root object that FeedbackRequest serializes as JSON into the "report" form field.
    /// </summary>
    public class FeedbackReport
    {
         public List<FeedbackData> userFeedbacks;
    }
}
