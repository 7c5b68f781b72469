// Stand-in for the game's backend (every host it names): a small HTTP server on 127.0.0.1 that the game reaches through http_proxy.
//
//   dotnet run --project stubs/GameServer -- [port] [--state FILE] [--content FILE]
//
// port: default 8080. State file: --state, else $GAMESERVER_STATE, else <temp>/dramevio-gameserver/state.json.
// Content file: --content, else $GAMESERVER_CONTENT, else content.json beside the program.
// Requests come in proxy form (absolute URIs, any host name) and are answered by path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Logging;

namespace GameServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			var port = 8080;
			string statePath = Environment.GetEnvironmentVariable("GAMESERVER_STATE");
			string contentPath = Environment.GetEnvironmentVariable("GAMESERVER_CONTENT");
			for (var i = 0; i < args.Length; i++)
			{
				switch (args[i])
				{
					case "--state" when i + 1 < args.Length:
						statePath = args[++i];
						break;
					case "--content" when i + 1 < args.Length:
						contentPath = args[++i];
						break;
					case "-h":
					case "--help":
						Console.WriteLine("usage: GameServer [port] [--state FILE] [--content FILE]");
						return 0;
					default:
						if (!int.TryParse(args[i], out port) || port <= 0 || port > 65535)
						{
							Console.Error.WriteLine("bad argument: " + args[i]);
							return 2;
						}
						break;
				}
			}
			if (string.IsNullOrEmpty(statePath))
				statePath = Path.Combine(Path.GetTempPath(), "dramevio-gameserver", "state.json");
			if (string.IsNullOrEmpty(contentPath))
				contentPath = FindContent();

			var content = new Content(contentPath);
			var state = new StateStore(statePath);
			var handlers = new Handlers(content, state);

			var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { Args = Array.Empty<string>() });
			builder.Logging.ClearProviders();
			builder.WebHost.ConfigureKestrel(k => k.ListenLocalhostOrLoopback(port));
			var app = builder.Build();
			Qasar.Map(app);
			app.Run(ctx => Serve(ctx, handlers));

			Console.WriteLine($"game server stand-in on http://127.0.0.1:{port}/  content: {contentPath}  state: {statePath}");
			app.Run();
			return 0;
		}

		private static void ListenLocalhostOrLoopback(this Microsoft.AspNetCore.Server.Kestrel.Core.KestrelServerOptions k, int port)
		{
			k.Listen(System.Net.IPAddress.Loopback, port, Qasar.Tunnel);
		}

		private static string FindContent()
		{
			foreach (var dir in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory(), Path.Combine(Directory.GetCurrentDirectory(), "stubs", "GameServer") })
			{
				var p = Path.Combine(dir, "content.json");
				if (File.Exists(p)) return p;
			}
			return Path.Combine(AppContext.BaseDirectory, "content.json");
		}

		private static async Task Serve(HttpContext ctx, Handlers handlers)
		{
			var req = ctx.Request;
			var target = ctx.Features.Get<IHttpRequestFeature>()?.RawTarget ?? (req.Path + req.QueryString);
			Console.WriteLine($"{req.Method} {target} {req.Protocol}");
			Reply reply;
			try
			{
				var form = await ReadForm(req);
				reply = handlers.Handle(req.Method, req.Path.Value ?? "/", req.Query, form);
			}
			catch (Exception e)
			{
				Console.WriteLine("  error: " + e);
				reply = Reply.Json(Handlers.Fail(e.Message), 500);
			}
			Console.WriteLine($"  -> {reply.Status} {reply.ContentType}, {reply.Body.Length} bytes");
			ctx.Response.StatusCode = reply.Status;
			ctx.Response.ContentType = reply.ContentType;
			ctx.Response.ContentLength = reply.Body.Length;
			if (!HttpMethods.IsHead(req.Method))
				await ctx.Response.Body.WriteAsync(reply.Body);
		}

		/// <summary>The POSTed fields: a form (url-encoded or multipart), or a url-encoded body without the content type.</summary>
		private static async Task<Dictionary<string, string>> ReadForm(HttpRequest req)
		{
			var result = new Dictionary<string, string>();
			if (!HttpMethods.IsPost(req.Method) && !HttpMethods.IsPut(req.Method))
				return result;
			if (req.HasFormContentType)
			{
				var form = await req.ReadFormAsync();
				foreach (var kv in form) result[kv.Key] = kv.Value.ToString();
				return result;
			}
			using var reader = new StreamReader(req.Body, Encoding.UTF8);
			var body = await reader.ReadToEndAsync();
			if (body.TrimStart().StartsWith("{"))
			{
				result["body"] = body;
				return result;
			}
			foreach (var kv in QueryHelpers.ParseQuery(body)) result[kv.Key] = kv.Value.ToString();
			return result;
		}
	}
}
