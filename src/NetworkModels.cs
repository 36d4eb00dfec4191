/*
 * Data classes for the PvP server's messages, carrying only fields and no logic. Each sent message
 * pairs a HeaderModel with a body in h and b. MessageModel types b only as the empty BodyModel,
 * while each typed Message* class types b as its command's concrete body. Every reply derives from
 * ReplyModel, so all replies share the header, and each adds a b holding its command's reply body.
 */
using System.Collections.Generic;

///////////////////////////////////////////////////////////////////////////////
// The PvP server's messages. Sent messages are a header and a body; replies
// the same, with the reply body of their command.
///////////////////////////////////////////////////////////////////////////////

[System.Serializable]
public class BaseModel {
}

[System.Serializable]
public class MemberModel {
	public string uid;
	public string name;
}

[System.Serializable]
public class PlayerModel {
	public MemberModel player;
	public int avatarIndex;
	public int win;
	public int lose;
}

/// <summary>
/// The matching server's answer: the PvP servers' host:port.
/// </summary>
public class PvPHostModel {
	/// <summary>
	/// Starts as an empty list, not null, so it can be read before any answer fills it; each entry
	/// is a host:port text.
	/// </summary>
	public List<string> pvpserver = new List<string>();
}

public class RoomModel {
	public string roomid;
	/// <summary>
	/// Starts empty, not null; it holds the room's members.
	/// </summary>
	public List<MemberModel> member = new List<MemberModel>();
}

public class RoomInfoModel {
	public string roomid;
}

[System.Serializable]
public class GameStatusInfoModel {
	/// <summary>
	/// Has the same three fields as ReplyGameStatusBody (seq, r, status), so a reply body maps onto
	/// this model field by field.
	/// </summary>
	public int seq;
	public string r;
	public GameStatusModel status;
}

/// <summary>
/// Header of every message; a reply's code is "1" on success.
/// </summary>
public class HeaderModel {
	public string sid;
	public string uid;
	public string aid;
	public string t;
	public int rate;
	public int cmd;
	public string code;
}

public class BodyModel {
}

public class LoginModel : BodyModel {
	public string s;
	public string h;
	public string n;
}

public class RoomRefreshModel : BodyModel {
	public string roomid;
}

public class SendMessageModel : BodyModel {
	public string roomid;
	public GameMessageModel msg;
}

public class UpdateGameStatus : BodyModel {
	public string roomid;
	public GameStatusModel status;
	public int seq;
}

public class RequestGameStatus : BodyModel {
	public string roomid;
}

/// <summary>
/// Its b is declared as the empty base BodyModel; the Message* classes below carry typed bodies.
/// </summary>
public class MessageModel {
	public HeaderModel h;
	public BodyModel b;
}

public class MessageLoginModel {
	public HeaderModel h;
	public LoginModel b;
}

public class MessageRoomRefreshModel {
	public HeaderModel h;
	public RoomRefreshModel b;
}

public class MessageSendDataModel {
	public HeaderModel h;
	public SendMessageModel b;
}

public class MessageUpdateGameStatusModel {
	public HeaderModel h;
	public UpdateGameStatus b;
}

public class MessageRequestGameStatusModel {
	public HeaderModel h;
	public RequestGameStatus b;
}

/// <summary>
/// Holds only the header; each subclass adds b with its command's reply body.
/// </summary>
public class ReplyModel {
	public HeaderModel h;
}

public class ReplyLoginBody {
	public string sid;
}

public class ReplyLoginModel : ReplyModel {
	public ReplyLoginBody b;
}

public class ReplyRoomBody {
	public RoomModel r;
}

public class ReplyRoomModel : ReplyModel {
	public ReplyRoomBody b;
}

public class ReplyRoomInfoBody {
	public RoomInfoModel r;
}

public class ReplyRoomInfoModel : ReplyModel {
	public ReplyRoomInfoBody b;
}

public class ReplyDataBody {
	public string from;
	public GameMessageModel msg;
}

public class ReplyDataModel : ReplyModel {
	public ReplyDataBody b;
}

public class ReplyGameStatusBody {
	public int seq;
	public string r;
	public GameStatusModel status;
}

public class ReplyGameStatusModel : ReplyModel {
	public ReplyGameStatusBody b;
}
