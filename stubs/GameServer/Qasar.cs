// Stand-in for the speech-scoring server (qasarHost): a WebSocket at /qasar?phrase=WORDS takes one WAV (16-bit PCM)
// and answers [{word, score, url}]: score 0-100 = the share of the phrase's expected speaking time that holds voice
// (silence scores 0); url serves the recording back. Also opens HTTP CONNECT tunnels, as a proxy does, for WebSocket
// clients that reach the server through http_proxy.
using System;
using System.Collections.Concurrent;
using System.Buffers;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Server.Kestrel.Core;

namespace GameServer
{
	public static class Qasar
	{
		private const double FrameSeconds = 0.02;
		private const double VoiceRms = 0.03;
		private static readonly ConcurrentDictionary<string, byte[]> Recordings = new ConcurrentDictionary<string, byte[]>();

		public static void Tunnel(ListenOptions listen)
		{
			listen.Use(next => async connection =>
			{
				var input = connection.Transport.Input;
				while (true)
				{
					var read = await input.ReadAsync();
					var buffer = read.Buffer;
					var text = Encoding.ASCII.GetString(buffer.Slice(0, Math.Min(buffer.Length, 4096)).ToArray());
					if (!text.StartsWith("CONNECT ") && (text.Length >= 8 || !"CONNECT ".StartsWith(text) || read.IsCompleted))
					{
						input.AdvanceTo(buffer.Start);
						break;
					}
					var end = text.IndexOf("\r\n\r\n", StringComparison.Ordinal);
					if (end < 0)
					{
						if (read.IsCompleted)
							return;
						input.AdvanceTo(buffer.Start, buffer.End);
						continue;
					}
					input.AdvanceTo(buffer.GetPosition(end + 4));
					Console.WriteLine(text.Substring(0, text.IndexOf('\r')) + " -> tunnel");
					await connection.Transport.Output.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n"));
					break;
				}
				await next(connection);
			});
		}

		public static void Map(WebApplication app)
		{
			app.UseWebSockets();
			app.Use(async (ctx, next) =>
			{
				var path = ctx.Request.Path.Value ?? "";
				if (path == "/qasar" && ctx.WebSockets.IsWebSocketRequest)
					await Score(ctx);
				else if (path.StartsWith("/qasar/rec/") && Recordings.TryGetValue(path.Substring(11), out var wav))
				{
					ctx.Response.ContentType = "audio/wav";
					await ctx.Response.Body.WriteAsync(wav);
				}
				else
					await next();
			});
		}

		private static async Task Score(HttpContext ctx)
		{
			var phrase = ctx.Request.Query["phrase"].ToString();
			using var socket = await ctx.WebSockets.AcceptWebSocketAsync();
			var received = new MemoryStream();
			var chunk = new byte[16384];
			WebSocketReceiveResult result;
			do
			{
				result = await socket.ReceiveAsync(chunk, CancellationToken.None);
				received.Write(chunk, 0, result.Count);
			} while (!result.EndOfMessage && result.MessageType != WebSocketMessageType.Close);
			var wav = received.ToArray();
			var id = Guid.NewGuid().ToString("N") + ".wav";
			Recordings[id] = wav;
			var score = Rate(wav, phrase);
			Console.WriteLine($"  qasar: \"{phrase}\" {wav.Length} bytes -> score {score}");
			var answer = JsonSerializer.Serialize(new[] { new { word = phrase, score, url = $"http://{ctx.Request.Host}/qasar/rec/{id}" } });
			await socket.SendAsync(Encoding.UTF8.GetBytes(answer), WebSocketMessageType.Text, true, CancellationToken.None);
			// the client closes once it has the answer (closing first could drop the answer on its side)
			using var timeout = new CancellationTokenSource(30000);
			try
			{
				while ((await socket.ReceiveAsync(chunk, timeout.Token)).MessageType != WebSocketMessageType.Close)
				{
				}
				await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
			}
			catch (OperationCanceledException)
			{
			}
		}

		/// <summary>Voiced time over the phrase's expected time (0.15 s + 0.04 s a letter), as 0-100.</summary>
		public static int Rate(byte[] wav, string phrase)
		{
			int rate = wav.Length >= 28 ? BitConverter.ToInt32(wav, 24) : 0;
			int data = FindData(wav);
			if (rate <= 0 || data < 0)
				return 0;
			int frame = Math.Max(1, (int)(rate * FrameSeconds));
			int voiced = 0;
			for (int start = data; start + frame * 2 <= wav.Length; start += frame * 2)
			{
				double sum = 0;
				for (int i = 0; i < frame; i++)
				{
					double s = BitConverter.ToInt16(wav, start + i * 2) / 32768.0;
					sum += s * s;
				}
				if (Math.Sqrt(sum / frame) > VoiceRms)
					voiced++;
			}
			double expected = 0.15 + 0.04 * phrase.Count(char.IsLetter);
			return (int)Math.Round(100 * Math.Min(1.0, voiced * FrameSeconds / expected));
		}

		private static int FindData(byte[] wav)
		{
			for (int i = 12; i + 8 <= wav.Length; i += 8 + BitConverter.ToInt32(wav, i + 4))
				if (Encoding.ASCII.GetString(wav, i, 4) == "data")
					return i + 8;
			return -1;
		}
	}
}
