/*
 * Callbacks for socket state changes and for result lists returned after sending audio.
 */
using System.Collections.Generic;
using UnityEngine;
using WebSocketSharp;

namespace DorneRen
{
    public delegate void QasarSocketStateHandler(QasarSocketHandler.State state);
    public delegate void SendAudioEventHandler(List<QasarResult> results);
}
