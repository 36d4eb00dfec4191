/// <summary>
/// Panel kinds: the six colours, the three bombs, the egg of each colour (colour + 9), the obstacles.
/// </summary>
public enum PuzzleKind
{
	PANEL_01,
	PANEL_02,
	PANEL_03,
	PANEL_04,
	PANEL_05,
	PANEL_06,
	PANEL_BOMB_HORIZON,
	PANEL_BOMB_VERTICAL,
	PANEL_BOMB_SQUARE,
	PANEL_EGG01,
	PANEL_EGG02,
	PANEL_EGG03,
	PANEL_EGG04,
	PANEL_EGG05,
	PANEL_EGG06,
	PANEL_OBSTACLE,
	PANEL_OBSTACLE_TARGET,
	NONE,
}

public enum PuzzleState
{
	STAY,
	MOVE,
	PRESS,
	RELEASE,
	DEATH,
}

/// <summary>
/// The part of a chain a panel shows.
/// </summary>
public enum PanelParts
{
	DEFAULT_HEAD,
	CONNECT_HEAD01,
	CONNECT_HEAD21,
	CONNECT_TAIL01,
	CONNECT_BODY11_S,
	CONNECT_BODY01_C,
}

/// <summary>
/// A board cell: free or taken.
/// </summary>
public enum PuzzleMapState
{
	NONE,
	GROUND,
}
