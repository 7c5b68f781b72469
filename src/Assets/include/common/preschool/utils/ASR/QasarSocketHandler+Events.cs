using System.Collections.Generic;
using DorneRen.Interface;
using Dramevio.Logging;
using UnityEngine;
using WebSocketSharp;

namespace DorneRen
{
    public delegate void QasarSocketStateHandler(QasarSocketHandler.State state);
    public delegate void SendAudioEventHandler(List<QasarResult> results);
}
