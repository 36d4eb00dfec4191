using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

/// <summary>
/// A second player driven by the test: it speaks the PvP protocol to the stand-in server. Its uid sorts after any
/// game's, so the game owns the room.
/// </summary>
public sealed class Peer : IDisposable
{
	private readonly ClientWebSocket m_Socket = new ClientWebSocket();
	private readonly List<JsonNode> m_Received = new List<JsonNode>();
	public const string UID = "zzzz";

	public Peer(string serverUrl, string name)
	{
		m_Socket.ConnectAsync(new Uri(serverUrl.Replace("http://", "ws://") + "/"), CancellationToken.None).Wait();
		new Thread(Receive) { IsBackground = true }.Start();
		Send(1, new JsonObject { ["s"] = "", ["h"] = "", ["n"] = name });
		Send(2, new JsonObject());
	}

	public void Send(int cmd, JsonObject body)
	{
		string text = new JsonObject { ["h"] = new JsonObject { ["uid"] = UID, ["cmd"] = cmd }, ["b"] = body }.ToJsonString();
		m_Socket.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
	}

	private void Receive()
	{
		byte[] buffer = new byte[1 << 16];
		try
		{
			while (true)
			{
				StringBuilder text = new StringBuilder();
				WebSocketReceiveResult r;
				do
				{
					r = m_Socket.ReceiveAsync(buffer, CancellationToken.None).Result;
					text.Append(Encoding.UTF8.GetString(buffer, 0, r.Count));
				}
				while (!r.EndOfMessage);
				lock (m_Received) { m_Received.Add(JsonNode.Parse(text.ToString())); }
			}
		}
		catch (Exception)
		{
		}
	}

	/// <summary>
	/// The bodies received with that command so far.
	/// </summary>
	public List<JsonNode> Bodies(int cmd)
	{
		lock (m_Received) { return m_Received.Where(m => (int)m["h"]["cmd"] == cmd).Select(m => m["b"]).ToList(); }
	}

	/// <summary>
	/// The game messages the game sent, of that type.
	/// </summary>
	public List<JsonNode> Messages(int type)
	{
		return Bodies(7).Select(b => b["msg"]).Where(m => (int)m["type"] == type).ToList();
	}

	/// <summary>
	/// Joins the owner's proposal as the second player, so that the battle starts.
	/// </summary>
	public void AcceptMatch(int win, int lose)
	{
		JsonNode status = Bodies(10).Last()["status"].DeepClone();
		status["players"][1] = new JsonObject { ["player"] = new JsonObject { ["uid"] = UID, ["name"] = "Rival" }, ["avatarIndex"] = 2, ["win"] = win, ["lose"] = lose };
		status["s"] = 1;
		Send(9, new JsonObject { ["status"] = status, ["seq"] = 2 });
	}

	public void SendGameMessage(int type, int score, int[] destroyed, int[] indices, int[] kinds)
	{
		JsonObject msg = new JsonObject { ["type"] = type, ["score"] = score, ["destroyed"] = ToArray(destroyed), ["indices"] = ToArray(indices), ["kinds"] = ToArray(kinds) };
		Send(6, new JsonObject { ["msg"] = msg });
	}

	private static JsonArray ToArray(int[] values)
	{
		return new JsonArray(values.Select(v => (JsonNode)v).ToArray());
	}

	public void Dispose()
	{
		m_Socket.Abort();
	}
}
