// Stand-in for the game's ad API, matching server, PvP game server and ranking service, bound to 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace StandIn
{
	/// <summary>Stand-in HTTP and WebSocket server; all state lives in the app built by <see cref="Create"/>.</summary>
	public static class StandInServer
	{
		/// <summary>Blank (transparent) 1x1 PNG served as every ad icon.</summary>
		static readonly byte[] IconPng =
		{
			137, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, 1, 0, 0, 0, 1, 8, 6, 0, 0, 0, 31, 21, 196, 137,
			0, 0, 0, 11, 73, 68, 65, 84, 120, 218, 99, 96, 0, 2, 0, 0, 5, 0, 1, 233, 250, 220, 216, 0, 0, 0, 0, 73, 69, 78, 68, 174, 66, 96, 130
		};

		/// <summary>Builds the app: reads --interstitial (ALWAYS|DAY|DISABLE, default DAY) and maps every route.</summary>
		public static WebApplication Create(string[] args)
		{
			WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
			builder.Logging.ClearProviders();
			string interstitial = builder.Configuration["interstitial"];
			interstitial = string.IsNullOrEmpty(interstitial) ? "DAY" : interstitial;
			WebApplication app = builder.Build();
			Dictionary<string, long> ranking = new Dictionary<string, long>();
			List<Room> rooms = new List<Room>();
			SemaphoreSlim order = new SemaphoreSlim(1, 1);
			app.UseWebSockets();
			app.MapGet("/ads/intchk", () => Json(new JsonObject { ["status"] = interstitial }));
			app.MapGet("/ads/recommendations", (HttpContext ctx) =>
			{
				string host = ctx.Request.Host.Value;
				IEnumerable<JsonNode> ads = Enumerable.Range(1, 3).Select(i => new JsonObject { ["icon"] = $"http://{host}/ads/icon/{i}.png", ["url"] = $"http://{host}/ads/app/{i}", ["title"] = $"App {i}" });
				return Json(new JsonObject { ["ads"] = new JsonArray(ads.ToArray()) });
			});
			app.MapGet("/ads/icon/{n}.png", (string n) => Results.Bytes(IconPng, "image/png"));
			app.MapGet("/ads/{**page}", (string page) => Results.Content($"<html><body>{WebUtility.HtmlEncode(page ?? "")}</body></html>", "text/html"));
			app.MapGet("/ajax/server/top/aid/{aid}", (HttpContext ctx) => Json(new JsonObject { ["pvpserver"] = new JsonArray((JsonNode)ctx.Request.Host.Value) }));
			app.MapGet("/ranking", (HttpContext ctx) =>
			{
				string name = ctx.Request.Query["name"];
				if (string.IsNullOrEmpty(name) || !long.TryParse((string)ctx.Request.Query["value"], out long value))
				{
					return Results.BadRequest();
				}
				lock (ranking)
				{
					if (!ranking.TryGetValue(name, out long old) || value > old)
					{
						ranking[name] = value;
					}
					int rank = 1;
					IEnumerable<JsonNode> top = ranking.OrderByDescending(e => e.Value).ThenBy(e => e.Key, StringComparer.Ordinal).Take(10)
						.Select(e => new JsonObject { ["rank"] = rank++, ["name"] = e.Key, ["value"] = e.Value });
					return Json(new JsonObject { ["ranking"] = new JsonArray(top.ToArray()) });
				}
			});
			app.Map("/", async (HttpContext ctx) =>
			{
				if (!ctx.WebSockets.IsWebSocketRequest)
				{
					ctx.Response.StatusCode = 400;
					return;
				}
				using CancellationTokenSource cts = CancellationTokenSource.CreateLinkedTokenSource(ctx.RequestAborted, app.Lifetime.ApplicationStopping);
				using WebSocket ws = await ctx.WebSockets.AcceptWebSocketAsync();
				await RunSocket(new Member { Socket = ws }, rooms, order, cts.Token);
			});
			return app;
		}

		/// <summary>Entry point: runs the stand-in until stopped.</summary>
		public static void Main(string[] args)
		{
			Create(args).Run();
		}

		/// <summary>Writes a JSON node as an application/json response.</summary>
		static IResult Json(JsonNode node) => Results.Content(node.ToJsonString(), "application/json");

		/// <summary>Receives whole text messages (reassembling frames) until the socket closes, then leaves the room;
		/// each step holds <paramref name="order"/> until its outbox is sent, so every member gets messages in the order queued.</summary>
		static async Task RunSocket(Member me, List<Room> rooms, SemaphoreSlim order, CancellationToken token)
		{
			byte[] buffer = new byte[8192];
			MemoryStream message = new MemoryStream();
			try
			{
				while (me.Socket.State == WebSocketState.Open)
				{
					WebSocketReceiveResult result = await me.Socket.ReceiveAsync(new ArraySegment<byte>(buffer), token);
					if (result.MessageType == WebSocketMessageType.Close)
					{
						await Guarded(me, () => me.Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, token));
						break;
					}
					message.Write(buffer, 0, result.Count);
					if (result.EndOfMessage)
					{
						string text = Encoding.UTF8.GetString(message.GetBuffer(), 0, (int)message.Length);
						message.SetLength(0);
						await order.WaitAsync();
						try
						{
							await Handle(me, text, rooms);
						}
						finally
						{
							order.Release();
						}
					}
				}
			}
			catch (Exception e) when (e is WebSocketException || e is OperationCanceledException || e is IOException)
			{
			}
			finally
			{
				Outbox outbox = new Outbox();
				await order.WaitAsync();
				lock (rooms)
				{
					Leave(me, rooms, outbox);
				}
				await SendAll(outbox);
				order.Release();
			}
		}

		/// <summary>Handles one client message {"h":{..,"uid","cmd"},"b":{..}}; sends happen after the rooms lock is released, under the caller's order lock.</summary>
		static async Task Handle(Member me, string text, List<Room> rooms)
		{
			JsonObject msg;
			try
			{
				msg = JsonNode.Parse(text) as JsonObject;
			}
			catch (JsonException)
			{
				return;
			}
			JsonObject h = msg?["h"] as JsonObject;
			JsonObject b = msg?["b"] as JsonObject ?? new JsonObject();
			string roomId = Str(b["roomid"]);
			Outbox outbox = new Outbox();
			lock (rooms)
			{
				Room room = rooms.Find(r => r.Id == roomId) ?? me.Room;
				switch (Int(h?["cmd"]))
				{
					case 1:
						me.Uid = Str(h["uid"]);
						me.Name = Str(b["n"]);
						outbox.Add((me, 1, new JsonObject { ["sid"] = Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(16)) }));
						break;
					case 2:
						Leave(me, rooms, outbox);
						room = rooms.Find(r => r.Joins == 1);
						if (room == null)
						{
							rooms.Add(room = new Room { Id = Guid.NewGuid().ToString("N") });
						}
						room.Members.Add(me);
						room.Joins++;
						me.Room = room;
						outbox.Add((me, 2, room.Info()));
						Push(room, me, 4, room.Info(), outbox);
						break;
					case 3:
						outbox.Add((me, 3, new JsonObject { ["r"] = new JsonObject { ["roomid"] = roomId ?? me.Room?.Id } }));
						break;
					case 5:
						Leave(me, rooms, outbox);
						break;
					case 6:
						Push(room, me, 7, new JsonObject { ["from"] = me.Uid, ["msg"] = b["msg"]?.DeepClone() }, outbox);
						break;
					case 8:
						outbox.Add((me, 8, new JsonObject { ["seq"] = room?.Seq.DeepClone() ?? 0, ["r"] = room?.Id ?? roomId, ["status"] = room?.Status?.DeepClone() }));
						break;
					case 9:
						JsonObject state = new JsonObject { ["seq"] = b["seq"]?.DeepClone() ?? 0, ["r"] = room?.Id ?? roomId, ["status"] = b["status"]?.DeepClone() };
						if (room != null)
						{
							room.Seq = state["seq"].DeepClone();
							room.Status = state["status"]?.DeepClone();
						}
						outbox.Add((me, 9, state));
						Push(room, me, 10, state, outbox);
						break;
				}
			}
			await SendAll(outbox);
		}

		/// <summary>Queues a copy of the message for every member of the room except the sender.</summary>
		static void Push(Room room, Member sender, int cmd, JsonNode body, Outbox outbox)
		{
			foreach (Member m in room?.Members.Where(x => x != sender) ?? Enumerable.Empty<Member>())
			{
				outbox.Add((m, cmd, body.DeepClone()));
			}
		}

		/// <summary>Removes the member from its room (caller holds the rooms lock) and pushes cmd 4 to the one left.</summary>
		static void Leave(Member me, List<Room> rooms, Outbox outbox)
		{
			Room room = me.Room;
			if (room != null)
			{
				room.Members.Remove(me);
				me.Room = null;
				if (room.Members.Count == 0)
				{
					rooms.Remove(room);
				}
				Push(room, me, 4, room.Info(), outbox);
			}
		}

		/// <summary>Sends each queued message as one text frame {"h":{"cmd":N,"code":"1"},"b":...}.</summary>
		static async Task SendAll(Outbox outbox)
		{
			foreach ((Member to, int cmd, JsonNode body) in outbox)
			{
				JsonObject msg = new JsonObject { ["h"] = new JsonObject { ["cmd"] = cmd, ["code"] = "1" }, ["b"] = body };
				byte[] bytes = Encoding.UTF8.GetBytes(msg.ToJsonString());
				await Guarded(to, () => to.Socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None));
			}
		}

		/// <summary>Runs one send on the member's socket under its semaphore, ignoring sockets that are gone.</summary>
		static async Task Guarded(Member to, Func<Task> send)
		{
			await to.Lock.WaitAsync();
			try
			{
				if (to.Socket.State == WebSocketState.Open || to.Socket.State == WebSocketState.CloseReceived)
				{
					await send();
				}
			}
			catch (Exception e) when (e is WebSocketException || e is ObjectDisposedException || e is OperationCanceledException || e is IOException)
			{
			}
			finally
			{
				to.Lock.Release();
			}
		}

		/// <summary>Reads a JSON value as a string (non-strings as their JSON text).</summary>
		static string Str(JsonNode node) => node is JsonValue v && v.TryGetValue(out string s) ? s : node?.ToJsonString();

		/// <summary>Reads a JSON number or numeric string as an int (0 otherwise).</summary>
		static int Int(JsonNode node) => node is JsonValue v && (v.TryGetValue(out int i) || (v.TryGetValue(out string s) && int.TryParse(s, out i))) ? i : 0;

		/// <summary>Messages to send once the rooms lock is released: target, cmd, body.</summary>
		sealed class Outbox : List<(Member, int, JsonNode)>
		{
		}

		/// <summary>One connected WebSocket client; <see cref="Lock"/> serializes its sends.</summary>
		sealed class Member
		{
			public WebSocket Socket;
			public readonly SemaphoreSlim Lock = new SemaphoreSlim(1, 1);
			public string Uid;
			public string Name;
			public Room Room;
		}

		/// <summary>A PvP room of at most two members, with the last game status and seq; a room joined twice is never offered again.</summary>
		sealed class Room
		{
			public string Id;
			public int Joins;
			public readonly List<Member> Members = new List<Member>();
			public JsonNode Status;
			public JsonNode Seq = 0;

			/// <summary>{"r":{"roomid":..,"member":[{"uid":..,"name":..}, ...]}} in join order.</summary>
			public JsonObject Info() => new JsonObject { ["r"] = new JsonObject { ["roomid"] = Id, ["member"] = new JsonArray(Members.Select(m => (JsonNode)new JsonObject { ["uid"] = m.Uid, ["name"] = m.Name }).ToArray()) } };
		}
	}
}
