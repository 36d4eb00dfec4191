/*
 * Builds the JSON strings sent to the match server and the ids and hashes inside them. Every
 * message has a header from CreateHeader with the session id, the device's persistent uid, the
 * bundle identifier, a timestamp and the stored rate, plus a cmd number: 1 login, 2 join, 3 room
 * refresh, 5 exit, 6 game data, 8 status request, 9 status update. Session id, room id and rate
 * are static fields shared by all callers. The manager sets the session and room ids from server
 * replies.
 */
using System;
using UnityEngine;
using System.Security.Cryptography;
using System.Text;

public class WebSocketProtocol
{
	private static string m_SessionID;
	private static string m_RoomID;
	private static int m_Rate;
	/// <summary>
	/// Shared by every caller of GenerateRandomHex, which locks it before each use.
	/// </summary>
	private static readonly RNGCryptoServiceProvider s_Rng = new RNGCryptoServiceProvider();

	/// <summary>
	/// 共通部分のヘッダーを作ります
	/// </summary>
	private static HeaderModel CreateHeader()
	{
		if(m_SessionID==null){
			// A random session id is used until a login reply supplies the server's id through
			// SetSessionID; init clears it so the next header creates a new one.
			m_SessionID = GenerateSessionID();
		}
		return new HeaderModel()
		{
			sid = m_SessionID,
			uid = GenerateUID(),
			aid = Property.BundleIdentifierJP,
			t = GetTimeStamp(),
			rate = m_Rate,
		};
	}

	public static void SetUserRate(int rate){
		m_Rate = rate;
	}

	public static void init(){
		m_SessionID = null;
		m_RoomID = null;
	}

	public static void SetSessionID(string sessionID)
	{
		m_SessionID = sessionID;
	}

	public static void SetRoomID(string roomID)
	{
		m_RoomID = roomID;
	}

	#region クライアント側からの送信メッセージ

	#region ログイン

	/// <summary>
	/// ログイン処理用のメッセージを作ります
	/// </summary>
	public static string CreateLoginMessage(string userName)
	{
		HeaderModel header = CreateHeader();
		LoginModel body = new LoginModel();
		header.cmd = 1;
		string randomSeed = GenerateRandomSeed(); 

		body.s = randomSeed;
		// The hash takes the same uid and timestamp as the header, so all of its inputs except the
		// fixed prefix travel in the message itself.
		body.h = GenerateCommonSeed(randomSeed,header.uid,header.t);
		body.n = userName;

		MessageLoginModel message = new MessageLoginModel()
		{
			h = header,
			b = body
		};

		return Model2Json<MessageLoginModel>(message);
	}
	#endregion

	#region ルーム入室

	/// <summary>
	/// 部屋参加メッセージを作ります
	/// </summary>
	public static string CreateJoinMessage()
	{
		HeaderModel header = CreateHeader();
		BodyModel body = new BodyModel();
		header.cmd = 2;

		MessageModel message = new MessageModel()
		{
			h = header,
			b = body
		};

		return Model2Json<MessageModel>(message);
	} 
	#endregion

	#region ルーム内の状況取得

	/// <summary>
	/// ルーム内の状況を取得するメッセージを作ります
	/// </summary>
	public static string CreateRoomRefreshMessage()
	{
		HeaderModel header = CreateHeader();
		RoomRefreshModel body = new RoomRefreshModel();
		header.cmd = 3;
		body.roomid = m_RoomID;

		MessageRoomRefreshModel message = new MessageRoomRefreshModel()
		{
			h = header,
			b = body
		};

		return Model2Json<MessageRoomRefreshModel>(message);
	}
	#endregion

	#region ルーム退出

	/// <summary>
	/// ルームから退出するためのメッセージを作ります
	/// </summary>
	public static string CreateExitMessage()
	{
		HeaderModel header = CreateHeader();
		// The exit body uses the refresh model so it can carry the room id.
		RoomRefreshModel body = new RoomRefreshModel();
		header.cmd = 5;
		body.roomid = m_RoomID;

		MessageModel message = new MessageModel()
		{
			h = header,
			b = body
		};

		return Model2Json<MessageModel>(message);
	}
	#endregion

	#region メッセージ送信

	/// <summary>
	/// データ送信用のメッセージを作ります
	/// </summary>
	public static string CreateSendDataMessage( GameMessageModel gameMessage )
	{
		HeaderModel header = CreateHeader();
		SendMessageModel body = new SendMessageModel();
		header.cmd = 6;
		body.roomid = m_RoomID;
		body.msg = gameMessage;

		MessageSendDataModel message = new MessageSendDataModel()
		{
			h = header,
			b = body
		};

		return Model2Json<MessageSendDataModel>(message);
	}
	#endregion

	#region ゲーム状態更新

	public static string CreateUpdateGameStatusMessage(int seq, GameStatusModel data)
	{
		HeaderModel header = CreateHeader();
		UpdateGameStatus body = new UpdateGameStatus();
		header.cmd = 9;
		body.roomid = m_RoomID;
		body.status = data;
		body.seq = seq;

		MessageUpdateGameStatusModel message = new MessageUpdateGameStatusModel()
		{
			h = header,
			b = body
		};

		return Model2Json<MessageUpdateGameStatusModel>(message);
	}
	#endregion

	#region ゲーム状態取得

	/// <summary>
	/// 現在のゲーム状態取得
	/// </summary>
	/// <returns>The game status message.</returns>
	public static string CreateRequestGameStatusMessage()
	{
		HeaderModel header = CreateHeader();
		RequestGameStatus body = new RequestGameStatus();
		header.cmd = 8;
		body.roomid = m_RoomID;

		MessageRequestGameStatusModel message = new MessageRequestGameStatusModel()
		{
			h = header,
			b = body
		};
		
		return Model2Json<MessageRequestGameStatusModel>(message);
	}
	#endregion


	#endregion

	#region 送信メッセージ作成用 内部メソッド


	/// <summary>
	/// 現在時刻を取得する 1970年 1月 1日からの時刻を秒で返す
	/// </summary>
	private static string GetTimeStamp()
	{
		// Seconds since the epoch, both sides in local time, as a double with a fractional part.
		// The decimal separator comes from the current culture.
		return (DateTime.Now - new DateTime(1970,1,1).ToLocalTime()).TotalSeconds.ToString();
	}

	/// <summary>
	/// モデルクラスのインスタンスをjson文字列に変換する
	/// </summary>
	/// <param name="message">Message.</param>
	private static string Model2Json<T>(T message)
	{
		return JSONSerializer.Serialize<T>(message);
	}

	private static string Hash2JSON(System.Collections.Hashtable hash){
		return MiniJSON.Json.Serialize(hash);
	}
	#endregion


	#region 各種ハッシュ取得用クラス

	/// <summary>
	/// ログイン用の擬似乱数seedを生成する
	/// </summary>
	private static string GenerateRandomSeed()
	{
		// 暗号論的乱数から生成
		return GenerateRandomHex(20);
	}

	/// <summary>
	/// 暗号論的乱数のバイト列を16進文字列で返す
	/// </summary>
	private static string GenerateRandomHex(int byteLength)
	{
		// Each byte becomes two lowercase hex digits, so 20 bytes gives a 40-character string.
		byte[] bytes = new byte[byteLength];
		lock (s_Rng)
		{
			s_Rng.GetBytes(bytes);
		}
		StringBuilder sb = new StringBuilder(byteLength * 2);
		foreach (byte b in bytes)
		{
			sb.Append(b.ToString("x2"));
		}
		return sb.ToString();
	}

	/// <summary>
	/// ログイン用のシードを生成する
	/// </summary>
	private static string GenerateCommonSeed(string randomSeed, string uid,string timeSeed)
	{
		// Fields are joined with colons after a fixed prefix, so both sides must build the string
		// in exactly this order.
		string seed = "<COMMON_SEED_SECRET>:" + randomSeed + ":" + uid + ":" + Property.BundleIdentifierJP + ":" + timeSeed;
		return SHA1Hash(seed);
	}

	/// <summary>
	/// セッションIDを生成する
	/// </summary>
	public static string GenerateSessionID()
	{
		return GenerateRandomHex(20);
	}

	/// <summary>
	/// SHA1を用いたハッシュを返す
	/// </summary>
	/// <param name="input"></param>
	/// <returns></returns>
	public static string SHA1Hash(string input)
	{
		SHA1 sha = new SHA1CryptoServiceProvider();
		System.Text.UTF8Encoding enc = new System.Text.UTF8Encoding();
		// The input is hashed as UTF-8, giving a 20-byte SHA-1 digest that the loop turns into 40
		// lowercase hex characters.
		byte[] hashSeedBytes = sha.ComputeHash(enc.GetBytes(input));

		string hashStr = string.Empty;
		
		foreach(byte byteSeedItem in hashSeedBytes)
		{
			hashStr += string.Format("{0,0:x2}", byteSeedItem);
		}
		return hashStr;
	}
	#endregion

	#region 内部用
	/// <summary>
	/// UIDを生成する
	/// </summary>
	public static string GenerateUID()
	{
		string uid = PlayerPrefs.GetString("MATCHING_UID", string.Empty);
		if (string.IsNullOrEmpty(uid))
		{
			// Made only once per device by hashing the current timestamp plus the device id. After
			// that the stored value is returned, so the uid stays the same across sessions for
			// owner ordering and sender matching.
			uid = SHA1Hash(GetTimeStamp() + SystemInfo.deviceUniqueIdentifier);
			PlayerPrefs.SetString("MATCHING_UID", uid);
			PlayerPrefs.Save();
		}
		return uid;


	} 
	#endregion

}
