/*
 * Runs one online match from joining a room to the result screen. StartMatching hooks the socket
 * events. The room owner then proposes a random board as MATCHING, the other player adds itself
 * and answers BATTLE, and on BATTLE both sides store the agreed status and move to the versus
 * screen. During play, cleared chains and blasts are queued and sent with a board snapshot once
 * the pieces settle, while the rival's messages are replayed on this side. Finish ends the match
 * once this client's time is up and the rival has either sent its final score or left.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Drives the online battle: matching through the PvP server, both boards, the attacks and the result.
/// </summary>
public class BattleManager : Singleton<BattleManager>
{
	[SerializeField] private PlayerAvatar m_PlayerAvatar;
	[SerializeField] private RivalAvatar m_RivalAvatar;
	[SerializeField] private BattleCharaManager m_BattleCharaManager;
	[SerializeField] private AttackChara m_AttackChara;
	[SerializeField] private AvatarPopup m_PlayerPopup;
	[SerializeField] private AvatarPopup m_RivalPopup;

	/// <summary>
	/// The agreed match status; players[m_Own] is this client and players[1 - m_Own] is the rival.
	/// </summary>
	private GameStatusModel m_Status;
	private int m_Own;
	private bool m_Matching;
	/// <summary>
	/// Cleared in Finish and Reset, so rival messages that arrive after the result are ignored.
	/// </summary>
	private bool m_Battle;
	/// <summary>
	/// Set by SyncResult when this client's time is up; Finish waits for it.
	/// </summary>
	private bool m_Finished;
	private bool m_RivalFinished;
	private bool m_RivalLeft;
	/// <summary>
	/// Send pre-increments this, so the first message of a game carries seq 1.
	/// </summary>
	private int m_Seq;
	private int m_RivalScore;
	/// <summary>
	/// Chain and blast messages waiting for the board to settle before they are sent.
	/// </summary>
	private readonly List<GameMessageModel> m_Pending = new List<GameMessageModel>();

	public int PlayerResultScore { get; private set; }
	public int RivalResultScore { get; private set; }

	/// <summary>
	/// MATCHING: connect, log in and join a room.
	/// </summary>
	public void StartMatching()
	{
		// The room and status handlers check this and ignore events once matching has ended.
		m_Matching = true;
		WebSocketManager ws = WebSocketManager.I;
		ws.Initialize();
		ws.onRoomStatusChanged += OnRoomStatusChanged;
		ws.onChangedGameStatus += OnGameStatus;
		ws.onRepliedGameStatus += OnGameStatus;
		ws.onMessageReceived += OnMessageReceived;
		// The member list is not used; any other member leaving counts as the rival leaving.
		ws.onRoomOtherMemberDisconnected += (members) => OnRivalLeft();
		// Disconnects, unknown errors and the old-application notice all go to one handler.
		ws.onDisconnected += OnNetworkError;
		ws.onUnknownErrorOccured += OnNetworkError;
		ws.onDetectOldApplication += OnNetworkError;
	}

	private PlayerModel Own()
	{
		// Finds this client in the room's member list by its generated uid, then adds its avatar
		// and saved win/loss record.
		string uid = WebSocketProtocol.GenerateUID();
		return new PlayerModel
		{
			player = WebSocketManager.I.RoomStatus.member.Find(m => m.uid == uid),
			avatarIndex = CustomSaveData.save_field.avatarIndex,
			win = CustomSaveData.save_field.multiWin,
			lose = CustomSaveData.save_field.multiLose,
		};
	}

	/// <summary>
	/// With two in the room, the owner proposes the board and itself.
	/// </summary>
	private void OnRoomStatusChanged(List<MemberModel> members)
	{
		// With fewer than two members, or after matching has ended, nothing is proposed.
		if (members.Count < 2 || !m_Matching)
		{
			return;
		}
		// Only the owner proposes, so each room gets a single board proposal.
		WebSocketManager.I.CheckIsOwner();
		if (!WebSocketManager.I.IsOwner)
		{
			return;
		}
		GameStatusModel status = new GameStatusModel();
		status.s = GameStatusModel.STATUS_CODE.MATCHING;
		status.players[0] = Own();
		// One kind per panel, e.g. a 6 by 7 board gives 42 entries; the int overload of
		// Random.Range excludes PanelKindLength.
		status.kinds = new int[(int)(GameParameter.PanelLength.x * GameParameter.PanelLength.y)];
		for (int i = 0; i < status.kinds.Length; i++)
		{
			status.kinds[i] = Random.Range(0, GameParameter.PanelKindLength);
		}
		WebSocketManager.I.UpdateGameStatus(status);
	}

	/// <summary>
	/// The other player joins the proposal; on BATTLE both show the versus screen.
	/// </summary>
	private void OnGameStatus(GameStatusInfoModel info)
	{
		GameStatusModel status = info.status;
		if (status == null || !m_Matching)
		{
			return;
		}
		// The non-owner answers the owner's proposal by adding itself as player 1 and switching
		// the status to BATTLE.
		if (status.s == GameStatusModel.STATUS_CODE.MATCHING && !WebSocketManager.I.IsOwner)
		{
			status.players[1] = Own();
			status.s = GameStatusModel.STATUS_CODE.BATTLE;
			WebSocketManager.I.UpdateGameStatus(status);
		}
		else if (status.s == GameStatusModel.STATUS_CODE.BATTLE)
		{
			// Both clients reach this through the changed or replied status events; ending
			// matching here means the BATTLE status is handled once.
			m_Matching = false;
			m_Battle = true;
			m_Status = status;
			// The owner is players[0], so its rival is index 1, and the other way round.
			m_Own = WebSocketManager.I.IsOwner ? 0 : 1;
			App.UI.MultiStart.SetPlayersStatus(status.players[m_Own], status.players[1 - m_Own]);
			App.UI.FadeOut(() => App.State.Change(ApplicationManager.STATE.MULTISTART));
		}
	}

	/// <summary>
	/// The game-start fade-out: both boards from the agreed kinds, names and kinds to the battle objects.
	/// </summary>
	public void GameReady()
	{
		PlayerModel own = m_Status.players[m_Own];
		PlayerModel rival = m_Status.players[1 - m_Own];
		PuzzleGenerator generator = PuzzleGenerator.GetInstance();
		generator.GenerateAll();
		generator.OnReleaseChain = OnReleaseChain;
		// Kind i goes to item i, so both clients start from the same board.
		for (int i = 0; i < generator.m_PuzzleList.Count; i++)
		{
			PuzzleItem item = generator.m_PuzzleList[i];
			item.SetSprite((PuzzleKind)m_Status.kinds[i]);
			item.OnReleaseBombItem = OnReleaseBlast;
			item.OnReleaseEggItem = OnReleaseBlast;
		}
		WipeController.GetInstance().GenerateAll(m_Status.kinds);
		m_PlayerAvatar.SetName(own.player.name);
		m_PlayerAvatar.SetKind(own.avatarIndex);
		m_PlayerAvatar.SetSprite(PlayerAvatar.Mode.NORMAL);
		m_RivalAvatar.SetName(rival.player.name);
		m_RivalAvatar.SetKind(rival.avatarIndex);
		m_RivalAvatar.SetSprite(RivalAvatar.Mode.NORMAL);
		m_BattleCharaManager.SetAvatarKind(own.avatarIndex, rival.avatarIndex);
		App.UI.MultiResult.SetKind(own, rival);
		m_PlayerPopup.Reset();
		m_RivalPopup.Reset();
		m_AttackChara.Reset();
		m_RivalAvatar.Reset();
		m_BattleCharaManager.Reset();
		// Per-game state is cleared so a rematch starts with seq 0, no rival score and no pending
		// messages.
		m_Seq = 0;
		m_RivalScore = 0;
		m_Finished = false;
		m_RivalFinished = false;
		m_RivalLeft = false;
		m_Pending.Clear();
	}

	public void GameStart()
	{
		m_RivalAvatar.GameStart();
		m_BattleCharaManager.GameStart();
	}

	/// <summary>
	/// Leaving a game: the rival's attacks stop and the connection closes.
	/// </summary>
	public void Reset()
	{
		// Both flags are cleared so later room, status and rival events are ignored while the
		// connection closes.
		m_Matching = false;
		m_Battle = false;
		m_RivalAvatar.Reset();
		m_BattleCharaManager.Reset();
		WebSocketManager.I.Finalize();
	}

	private void OnReleaseChain(List<PuzzleItem> items)
	{
		// A chain counts as an attack only when it is at least ChangeBombCountMin long; the rival
		// applies the same test in OnMessageReceived.
		Queue(1, items, items.Count >= GameParameter.ChangeBombCountMin);
	}

	private void OnReleaseBlast(List<PuzzleItem> items)
	{
		// Bomb and egg blasts always count as attacks.
		Queue(2, items, true);
	}

	/// <summary>
	/// A cleared chain or blast, sent once the board has settled; an attack also plays at once.
	/// </summary>
	private void Queue(int type, List<PuzzleItem> items, bool attack)
	{
		List<PuzzleItem> list = PuzzleGenerator.GetInstance().m_PuzzleList;
		GameMessageModel message = new GameMessageModel();
		message.type = type;
		// Destroyed items are sent as their positions in the puzzle list.
		message.destroyed = items.ConvertAll(item => list.IndexOf(item)).ToArray();
		m_Pending.Add(message);
		if (attack)
		{
			m_AttackChara.PlayAttack();
		}
	}

	private void Update()
	{
		if (m_Pending.Count == 0)
		{
			return;
		}
		List<PuzzleItem> list = PuzzleGenerator.GetInstance().m_PuzzleList;
		// An item that is still releasing, moving or dying means the board has not settled, so
		// sending waits for a later frame.
		if (list.Exists(item => item.m_State == PuzzleState.RELEASE || item.m_State == PuzzleState.MOVE || item.m_State == PuzzleState.DEATH))
		{
			return;
		}
		foreach (GameMessageModel message in m_Pending)
		{
			// Every pending message gets the same settled snapshot of indices and kinds, taken at
			// send time rather than at queue time.
			message.indices = list.ConvertAll(item => item.GetIndex()).ToArray();
			message.kinds = list.ConvertAll(item => (int)item.m_Kind).ToArray();
			Send(message);
		}
		m_Pending.Clear();
	}

	private void Send(GameMessageModel message)
	{
		// Score, timer and sequence are stamped here, so the final message from SyncResult also
		// carries the current score.
		message.score = Player.GetScore();
		message.t = TimeManager.GetInstance().m_Timer;
		message.seq = ++m_Seq;
		WebSocketManager.I.SendMessageData(message);
	}

	private void OnMessageReceived(bool fromOther, MemberModel from, GameMessageModel message)
	{
		// This client's own echoes and messages outside a battle are ignored.
		if (!fromOther || !m_Battle)
		{
			return;
		}
		// Type 3 is the rival's final result, sent by its SyncResult.
		if (message.type == 3)
		{
			m_RivalScore = message.score;
			m_RivalFinished = true;
			Finish();
			return;
		}
		// This mirrors the sender's attack rule: a long chain adds a bomb to the rival avatar and
		// a blast adds a battle character.
		if (message.type == 1 && message.destroyed.Length >= GameParameter.ChangeBombCountMin)
		{
			m_RivalAvatar.AddBombCount(1);
		}
		else if (message.type == 2)
		{
			m_BattleCharaManager.AddCharaCount(1);
		}
		WipeController.GetInstance().AddMessage(message);
		// The popup shows the gain since the last message, e.g. a score of 150 after 120 shows
		// +30.
		m_RivalPopup.Play("+" + (message.score - m_RivalScore));
		m_RivalScore = message.score;
	}

	/// <summary>
	/// Time-over: the final score goes to the rival.
	/// </summary>
	public void SyncResult(int score)
	{
		m_RivalAvatar.Reset();
		m_BattleCharaManager.Reset();
		// Queued messages are dropped so nothing is sent after the final result message.
		m_Pending.Clear();
		GameMessageModel message = new GameMessageModel();
		message.type = 3;
		Send(message);
		// Finish compares this parameter, not the score that Send puts into the message.
		PlayerResultScore = score;
		m_Finished = true;
		Finish();
	}

	private void OnRivalLeft()
	{
		m_RivalLeft = true;
		Finish();
	}

	/// <summary>
	/// Once both results are known, or the rival has left: the winner, the record, and the result screen.
	/// </summary>
	private void Finish()
	{
		// Runs once per battle. It needs this client's finish plus the rival's result or
		// departure; if the rival left first, the later SyncResult call completes the match with
		// the rival's last reported score.
		if (!m_Battle || !m_Finished || !(m_RivalFinished || m_RivalLeft))
		{
			return;
		}
		m_Battle = false;
		RivalResultScore = m_RivalScore;
		// A tie counts as a loss, e.g. 500 against 500 adds to multiLose.
		GameController.IsWinner = PlayerResultScore > RivalResultScore;
		if (GameController.IsWinner)
		{
			CustomSaveData.save_field.multiWin++;
		}
		else
		{
			CustomSaveData.save_field.multiLose++;
		}
		CustomSaveData.Save();
		App.UI.NikuOut(() => App.State.Change(ApplicationManager.STATE.MULTIRESULT));
	}

	/// <summary>
	/// While matching the player goes back to the title; in a battle the rival counts as gone.
	/// </summary>
	private void OnNetworkError()
	{
		// Outside matching, an error counts as the rival leaving; Finish still waits for this
		// client's own finish.
		if (!m_Matching)
		{
			OnRivalLeft();
			return;
		}
		m_Matching = false;
		// The connection closes and an error message is shown before the fade back to the menu.
		WebSocketManager.I.Finalize();
		Native.ShowMessage(
			  App.UI.GetCommonMessage(Message.Common_msg.RANKING_NETWORK_ERROR_TITLE)
			, App.UI.GetCommonMessage(Message.Common_msg.RANKING_NETWORK_ERROR_MESSAGE)
			, App.UI.GetCommonMessage(Message.Common_msg.RANKING_USER_NAME_ERROR_BUTTONCAPTION)
		);
		App.UI.FadeOut(() => {
			App.State.Change(ApplicationManager.STATE.MENU);
			App.UI.FadeIn(null, 1f);
		});
	}
}
