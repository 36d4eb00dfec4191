/*
 * Keeps one WebSocket connection to the match server and turns its replies into C# events for game
 * code. Initialize drops any old connection and fetches the server host list over HTTP if there is
 * none yet, then PostInitialize builds the socket and connects. With the auto flag set, the socket
 * opening triggers Login, the login reply triggers Join, and the join reply clears the flag.
 * Socket callbacks only queue raw text into messages. Update takes one queued reply per frame,
 * dispatches it by its header cmd value, and fires onUpdateTimeout while game-status traffic has
 * been idle too long.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BestHTTP.WebSocket;
using System.Linq;
using System;
using System.Threading;

public class WebSocketManager : MonoBehaviour
{
	private static readonly float CONNECT_WAIT = 5f;
	/// <summary>
	/// Seconds since m_Timer was last reset before Update starts raising onUpdateTimeout; the event
	/// then fires every frame until the timer is reset.
	/// </summary>
	private static readonly float IDLE_TIMEOUT = 40f;

	/// <summary>
	/// Time.time of the last game-status send or reply, reset by PostInitialize, UpdateGameStatus,
	/// RequestGameStatus and replies with cmd 8, 9 or 10.
	/// </summary>
	private float m_Timer;

	/// <summary>
	/// インスタンス
	/// </summary>
	private static WebSocketManager sInstance;

	/// <summary>
	/// Persistent id from GenerateUID, matched against member uids to pick the owner and to tell
	/// own messages from others'.
	/// </summary>
	[SerializeField]
	private string uid;

	/// <summary>
	/// WebSocket
	/// </summary>
	private BestHTTP.WebSocket.WebSocket m_WebSocket;

	/// <summary>
	/// ユーザー名
	/// </summary>
	public string UserName;

	/// <summary>
	/// PvPサーバー一覧
	/// </summary>
	public PvPHostModel PvPHosts;

	/// <summary>
	/// ルームの情報
	/// </summary>
	public RoomModel RoomStatus;

	public RoomInfoModel roomDetails;

	public bool IsOwner;

	[SerializeField]
	private GameStatusInfoModel m_GameStatus = new GameStatusInfoModel();

	public GameStatusInfoModel GameStatus{get{return m_GameStatus;}}

	#region イベント
	public event OnUnknownErrorOccured onUnknownErrorOccured;
	public event OnRoomStatusChanged onRoomStatusChanged;
	public event OnMessageReceived onMessageReceived;
	public event OnChangedGameStatus onChangedGameStatus;
	public event OnRepliedGameStatus onRepliedGameStatus;
	public event OnDisconnected onDisconnected;
	public event OnDetectOldApplication onDetectOldApplication;
	public event OnRoomOtherMemberDisconnected onRoomOtherMemberDisconnected;
	public event OnUpdateTimeout onUpdateTimeout;
	#endregion


	/// <summary>
	/// 初期化
	/// </summary>
	public void Awake()
	{
		sInstance = this;

		MathHelper.Init ();
		Property.init ();
	}

	/// <summary>
	/// シングルトンアクセス用
	/// </summary>
	public static WebSocketManager I
	{
		get
		{
			return sInstance;
		}
	}

	/// <summary>
	/// True only during the connect, login and join chain; OnOpen and the login reply check it, and
	/// the join reply clears it.
	/// </summary>
	private bool m_auto;

	/// <summary>
	/// WebSocketのURI
	/// </summary>
	public string Uri = "ws://203.0.113.10/";

	/// <summary>
	/// Raw replies waiting for Update, which handles the head of the list and removes it, so at
	/// most one reply is handled per frame.
	/// </summary>
	private List<string> messages = new List<string>();

	public void Disable(){
		this.enabled = false; // Behaviour
	}

	public void GetPvPHost(Action action){
		StartCoroutine(_GetPvPHost(action));
	}

	/// <summary>
	/// Polls the HTTP request until it finishes, stores the parsed host list, then calls the
	/// callback, which Initialize uses to continue into PostInitialize.
	/// </summary>
	public IEnumerator _GetPvPHost(Action action){
		WWW www =new WWW(Property.MatchingUrl);
		while(!www.isDone){
			yield return new WaitForSeconds(0);
		}
		yield return www;
		PvPHosts = JSONSerializer.Deserialize<PvPHostModel>(www.text);
		action.Invoke ();
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void Initialize()
	{
		// Closing the old socket first also clears every event handler and nulls m_GameStatus, so
		// callers must subscribe again after Initialize.
		Finalize ();
		if (PvPHosts == null) {
			GetPvPHost (()=>PostInitialize ());
		} else if (PvPHosts.pvpserver.Count == 0) {
			GetPvPHost (()=>PostInitialize ());
		} else {
			PostInitialize ();
		}
	}

	public void PostInitialize(){

		this.m_Timer = Time.time;

		// Fresh status with seq 0, so the first UpdateGameStatus sends seq 1.
		m_GameStatus = new GameStatusInfoModel();
		m_GameStatus.seq= 0;

		uid = WebSocketProtocol.GenerateUID ();

		if (Property.release) {
			// Release builds connect to the first host from the fetched list; other builds use the
			// Uri field.
			m_WebSocket = new WebSocket (new Uri ("ws://" + PvPHosts.pvpserver [0] + "/"));
		} else {
			m_WebSocket = new WebSocket (new Uri (Uri));
		}
		m_WebSocket.OnMessage += (websocket, iMessage) => 
		{
			this.messages.Add( iMessage );
		};

		m_WebSocket.OnOpen += (websocket) => 
		{
			if(this.m_auto){
				Login();
			}
		};

		m_WebSocket.OnClosed += (sender, code, iMessage) => 
		{
			if(this.onDisconnected != null)
				this.onDisconnected();
		};

		m_WebSocket.OnError += (websocket, exception) => 
		{
			if(this.onUnknownErrorOccured != null)
				this.onUnknownErrorOccured();
		};

		//ユーザー名を生成
		if(!string.IsNullOrEmpty(SaveData.SystemSaveData.UserName)){
			this.UserName = SaveData.SystemSaveData.UserName;
		}else{
			UserName = "NoName";
		}
		// Goes through the singleton instead of this, so it acts on whichever instance last ran
		// Awake.
		I.ConnectAndLoginAndJoin();
	}

	/// <summary>
	/// 終了
	/// </summary>
	public void Finalize()
	{
		if(this.m_WebSocket != null)
		{
			this.m_WebSocket.Close();
			this.m_WebSocket = null;
		}
		this.RemoveDelegate();
		this.m_auto = false;
		this.messages.Clear();
		this.IsOwner = false;
		RoomStatus = null;
		// PostInitialize creates a new status object, so UpdateGameStatus must not run between
		// Finalize and the next PostInitialize.
		m_GameStatus = null;
	}

	/// <summary>
	/// Closes the socket but keeps the reference, so Update keeps polling and SendMessage keeps
	/// threading sends, which skip a closed socket.
	/// </summary>
	public void SendExit(){
		if (this.m_WebSocket != null) {
			this.m_WebSocket.Close();
		}
	}

	/// <summary>
	/// コールバックを剥がす
	/// </summary>
	public void RemoveDelegate()
	{
		this.onUnknownErrorOccured = null;
		this.onRoomStatusChanged = null;
		this.onMessageReceived = null;
		this.onChangedGameStatus = null;
		this.onRepliedGameStatus = null;
		this.onDisconnected = null;
		this.onDetectOldApplication = null;
		this.onRoomOtherMemberDisconnected = null;
		this.onUpdateTimeout = null;
	}

	/// <summary>
	/// 接続
	/// </summary>
	public void Connect()
	{
		this.m_WebSocket.Open();
	}
	
	/// <summary>
	/// ログインとルームに入るまで
	/// </summary>
	public void ConnectAndLoginAndJoin()
	{
		this.m_auto = true;
		Connect ();
	}

	/// <summary>
	/// ログイン
	/// </summary>
	public void Login()
	{
		string message = WebSocketProtocol.CreateLoginMessage(this.UserName);
		this.SendMessage(message);
	}
	
	/// <summary>
	/// ルームに入る
	/// </summary>
	public void Join()
	{
		string message = WebSocketProtocol.CreateJoinMessage();
		this.SendMessage(message);
	}
	
	/// <summary>
	/// ルームの状態を更新
	/// </summary>
	public void RoomRefresh()
	{
		string message = WebSocketProtocol.CreateRoomRefreshMessage();
		this.SendMessage(message);
	}
	
	/// <summary>
	/// データ伝送
	/// </summary>
	public void SendMessageData(GameMessageModel gameMessage)
	{
		string message = WebSocketProtocol.CreateSendDataMessage(gameMessage);
		this.SendMessage(message);
	}

	/// <summary>
	/// ゲーム状態を更新する
	/// </summary>
	/// <param name="gameStatus"></param>
	public void UpdateGameStatus(GameStatusModel gameStatus)
	{
		m_Timer = Time.time;
		m_GameStatus.status = gameStatus;
		// The sequence number goes up before the send, so the server sees 1, 2, 3 and so on. A
		// later status reply can overwrite it with the server's value.
		m_GameStatus.seq++;

		string message = WebSocketProtocol.CreateUpdateGameStatusMessage(m_GameStatus.seq, gameStatus);
		this.SendMessage(message);
	}

	/// <summary>
	/// ゲーム状態を同期する
	/// </summary>
	public void RequestGameStatus()
	{
		m_Timer = Time.time;
		string message = WebSocketProtocol.CreateRequestGameStatusMessage();
		this.SendMessage(message);
	}

	/// <summary>
	/// オーナーかどうかをチェックする
	/// </summary>
	public void CheckIsOwner(){
		//すべてのアプリで同じ順序にするため、UIDの辞書順で先頭のインスタンスがオーナー。
		List<MemberModel> list = RoomStatus.member.OrderBy(c => c.uid).ToList();

		if (list[0].uid == uid) {
			IsOwner = true;
		}
	}

	/// <summary>
	/// 自分の名前を取得
	/// </summary>
	public string GetSelfName()
	{
		return this.UserName;
	}
	
	/// <summary>
	/// 自分以外のプレイヤー名を取得
	/// </summary>
	public List<string> GetOtherPlayerNames()
	{
		if (RoomStatus.member == null) {
			return null;
		}
		// Filters by uid, so a member whose uid matches our own is left out even if its name
		// differs.
		return RoomStatus.member.Where (c => c.uid != uid).Select (cc => cc.name).ToList ();
	}

	/// <summary>
	/// メッセージを送信
	/// </summary>
	public void SendMessage(string message)
	{
		if (m_WebSocket == null) {
			return;
		}
		// Each send runs on its own thread with the socket taken here, which a later Finalize does
		// not clear, and IsOpen is checked there at send time.
		WebSocket webSocket = m_WebSocket;
		Thread thread = new Thread(() => {
			if (webSocket.IsOpen)
			{
				webSocket.Send(message);
			}
		});
		thread.Start ();
	}

	void OnApplicationPause(bool isPaused)
	{
		if (isPaused) {
			// Pausing is treated like quitting, so an open socket is closed on pause.
			this.OnApplicationQuit ();
		}
	}

	/// <summary>
	/// アプリ終了
	/// </summary>
	void OnApplicationQuit()
	{
		if(m_WebSocket != null)
		{
			if (m_WebSocket.IsOpen) {
				this.SendExit();
			}
		}
	}

	/// <summary>
	/// 生ポーリング
	/// </summary>
	void Update()
	{
		#region タイムアウト
		if(m_WebSocket == null) return;

		if((Time.time - this.m_Timer) > IDLE_TIMEOUT && this.onUpdateTimeout != null)
		{
			this.onUpdateTimeout();
		}
		#endregion

		if (messages.Count > 0) {
			//生メッセージを解析
			string message = messages[0];
			// Each reply is parsed twice: first as the common header to read code and cmd, then as
			// its cmd-specific model.
			ReplyModel rModel = JSONSerializer.Deserialize<ReplyModel>(message);

			//エラー判定
			if (rModel.h.code != "1") {
				if (rModel.h.code == "-9") {
					if (onDetectOldApplication != null) {
						onDetectOldApplication ();
					}
				}
			} else {
				if (rModel.h.cmd == 1) {
					//ログイン
					ReplyLoginModel rLoginModel = JSONSerializer.Deserialize<ReplyLoginModel> (message);
					if (rLoginModel != null) {
						// The server's session id replaces the one made locally, so later headers
						// carry it.
						WebSocketProtocol.SetSessionID (rLoginModel.b.sid);
					}

					if (m_auto) {
						//自動入室が設定されている時は自動でルームに入る
						Join ();
					}
				} else if (rModel.h.cmd == 2) {
					ReplyRoomModel rRoomModel = JSONSerializer.Deserialize<ReplyRoomModel> (message);
					if (rRoomModel != null) {
						// Stores the room id that later refresh, send and status messages put in
						// their bodies.
						WebSocketProtocol.SetRoomID(rRoomModel.b.r.roomid);

						this.RoomStatus = rRoomModel.b.r;
						if (this.onRoomStatusChanged != null) {
							this.onRoomStatusChanged (RoomStatus.member);
						}
						if (m_auto) {
							m_auto = false;
						}
					}
				} else if (rModel.h.cmd == 3) {
					ReplyRoomInfoModel r = JSONSerializer.Deserialize<ReplyRoomInfoModel> (message);
					if (r != null) {
						this.roomDetails = r.b.r;
					}
				} else if (rModel.h.cmd == 4) {
					ReplyRoomModel rRoomModel = JSONSerializer.Deserialize<ReplyRoomModel> (message);
					if (RoomStatus.member == null) {
						// Removes the reply before returning early, because skipping the removal
						// at the end would leave the same reply queued for the next frame.
						messages.RemoveAt (0);
						return;
					}
					if (rRoomModel != null) {
						// A shrinking member list counts as a disconnect. Example: 3 members to 2
						// raises onRoomOtherMemberDisconnected, while 2 to 3 or an equal count
						// raises onRoomStatusChanged.
						if (rRoomModel.b.r.member.Count < RoomStatus.member.Count) {
							this.RoomStatus = rRoomModel.b.r;
							if (this.onRoomOtherMemberDisconnected != null) {
								this.onRoomOtherMemberDisconnected (rRoomModel.b.r.member);
							}
						} else {
							this.RoomStatus = rRoomModel.b.r;
							if (this.onRoomStatusChanged != null) {
								this.onRoomStatusChanged (RoomStatus.member);
							}
						}
					}
				} else if (rModel.h.cmd == 7) {
					ReplyDataModel replyData = JSONSerializer.Deserialize<ReplyDataModel> (message);
					if (replyData != null) {
						// from is null when the sender's uid is not in the current member list.
						MemberModel from = this.RoomStatus.member.Find (c => c.uid == replyData.b.from);

						bool fromOther = false;
						if (replyData.b.from != uid) {
							fromOther = true;
						}
						if (this.onMessageReceived != null) {
							this.onMessageReceived (fromOther, from, replyData.b.msg);
						}
					}
				} else if (rModel.h.cmd == 8 || rModel.h.cmd == 9 ) { //レスポンスもリクエストも同じ処理を行う
					m_Timer = Time.time;
					ReplyGameStatusModel replyData = JSONSerializer.Deserialize<ReplyGameStatusModel> (message);
					if (replyData != null && m_GameStatus != null) {
						m_GameStatus.seq = replyData.b.seq;
						m_GameStatus.r = replyData.b.r;
						m_GameStatus.status = replyData.b.status;
						if (this.onRepliedGameStatus != null) {
							this.onRepliedGameStatus (m_GameStatus);
						}
					}
				}
			}
			// Sits outside the success branch, so cmd 10 is applied whatever the header code is.
			if (rModel.h.cmd == 10) {
				m_Timer = Time.time;
				ReplyGameStatusModel replyData = JSONSerializer.Deserialize<ReplyGameStatusModel>(message);
				if (replyData != null && m_GameStatus != null)
				{
					m_GameStatus.seq = replyData.b.seq;
					m_GameStatus.r = replyData.b.r;
					m_GameStatus.status = replyData.b.status;
					if (this.onChangedGameStatus != null) {
						this.onChangedGameStatus (m_GameStatus);
					}
				}
			}
			if (messages.Count > 0) {
				messages.RemoveAt (0);
			}
		}
	}
}
