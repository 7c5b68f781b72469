using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using WebSocketSharp;

namespace DorneRen
{
    /// <summary>Client of the speech-scoring server (qasarHost): sends one recorded phrase (WAV) over a WebSocket
    /// and hands on the server's ratings. Events come on a worker thread.</summary>
    public class QasarSocketHandler
    {
        public enum State
        {
            Closed,
            Open,
            Failed
        }

        public event QasarSocketStateHandler StateChanged;
        public event SendAudioEventHandler AudioProcessed;

        private readonly WebSocket _socket;

        public QasarSocketHandler(string host, string phrase)
        {
            _socket = new WebSocket("ws://" + host + "/qasar?phrase=" + Uri.EscapeDataString(phrase ?? string.Empty));
            var proxy = System.Net.Http.HttpClient.DefaultProxy.GetProxy(new Uri("http://" + host + "/"));
            if (proxy != null && proxy.Host != host)
                _socket.SetProxy(proxy.GetLeftPart(UriPartial.Authority), null, null);
            _socket.OnOpen += (s, e) => SetState(State.Open);
            _socket.OnError += (s, e) => SetState(State.Failed);
            _socket.OnClose += (s, e) => SetState(e.WasClean ? State.Closed : State.Failed);
            _socket.OnMessage += (s, e) =>
            {
                if (AudioProcessed != null)
                    AudioProcessed(JsonConvert.DeserializeObject<List<QasarResult>>(e.Data));
            };
        }

        public void SendAudio(byte[] wav)
        {
            Task.Run(() =>
            {
                _socket.Connect();
                if (_socket.ReadyState == WebSocketState.Open)
                    _socket.Send(wav);
            });
        }

        public void Close()
        {
            Task.Run(() => _socket.Close());
        }

        private void SetState(State state)
        {
            if (StateChanged != null)
                StateChanged(state);
        }
    }
}
