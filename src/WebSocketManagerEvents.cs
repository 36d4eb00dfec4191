/*
 * Delegate types for the socket manager's events. Room changes and member disconnects pass the
 * member list. A received message carries its sender and whether it came from another member.
 */
using System.Collections.Generic;

// The events of WebSocketManager.

public delegate void OnUnknownErrorOccured();

public delegate void OnRoomStatusChanged(List<MemberModel> members);

public delegate void OnMessageReceived(bool fromOther, MemberModel from, GameMessageModel message);

public delegate void OnChangedGameStatus(GameStatusInfoModel status);

public delegate void OnRepliedGameStatus(GameStatusInfoModel status);

public delegate void OnDisconnected();

public delegate void OnDetectOldApplication();

public delegate void OnRoomOtherMemberDisconnected(List<MemberModel> members);

public delegate void OnUpdateTimeout();
