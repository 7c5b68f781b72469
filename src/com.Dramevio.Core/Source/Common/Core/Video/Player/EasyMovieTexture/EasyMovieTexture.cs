using UnityEngine;

namespace Dramevio.Core.Video.EasyMovieTexture
{
    /// <summary>
    /// Video finish handler.
    /// </summary>
    public delegate void VideoFinishHandler(bool isSuccess, MediaPlayerCtrl.MEDIAPLAYER_ERROR error);
}
