/*
 * Serializable data carriers. GameMessageModel describes one board action, and the wipe controller
 * replays its destroyed, type, indices and kinds fields. GameStatusModel holds a match phase, a
 * total, a time, a list of kinds and two player slots.
 */
using System;
///////////////////////////////////////////////////////////////////////////////
//メッセージ受信
///////////////////////////////////////////////////////////////////////////////
//
[System.Serializable]
public class GameMessageModel : BaseModel {
    public string	txt;
    public float	t;
    public int		total;
    public int		score;
    public int		seq;
    public int		type;
    public int		attacker;
    public int[]    indices = new int[0];
    public int[]    kinds = new int[0];
    public int[]    destroyed = new int[0];
}


///////////////////////////////////////////////////////////////////////////////
//状態管理
///////////////////////////////////////////////////////////////////////////////
//
[System.Serializable]
public class GameStatusModel : BaseModel {

	public enum STATUS_CODE {
		/// <summary> マッチング中 </summary>
		MATCHING = 0,
		/// <summary> 対戦中 </summary>
		BATTLE = 1,
		/// <summary> 結果表示中 </summary>
		RESULT = 2
	}
	public STATUS_CODE 		s;
	public int				total;
	public float				t;
    public int[]    kinds = new int[0];
	/// <summary>
	/// Allocates two slots whose elements stay null until they are assigned.
	/// </summary>
	public PlayerModel[]	players = new PlayerModel[2];

}
