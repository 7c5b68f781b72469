/*
 * Video completion callback that reports success and an error string.
 */
using UnityEngine;

namespace Dramevio.Core.Video
{
    public delegate void VideoFinishHandler(bool isSuccess, string error);
}
