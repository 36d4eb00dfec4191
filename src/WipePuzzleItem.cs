/// <summary>
/// Represents one board panel that tracks its grid cell, kind and sprite, and moves itself through
/// a small state machine. SetStateStay and SetStateMove swap the UpdateState delegate, which Update
/// runs on each unpaused frame. A staying panel drops one row whenever the cell below is free in
/// the controller's MapIndex. A moving panel accelerates toward its cell and then returns to
/// staying. SetIndex keeps MapIndex in step with the cell, and ChangeSprite picks an atlas frame by
/// kind and part and orients it by a direction code.
/// </summary>
public class WipePuzzleItem : UnityEngine.MonoBehaviour {

	public delegate void ExecEvent();

	///////////////////////////////////////////////////////////////////////////////////////////////
	//	Internal
	///////////////////////////////////////////////////////////////////////////////////////////////
	//
    private int m_Index;
    /// <summary>
    /// DEATH blocks SetStateStay and stops ExecStateMove.
    /// </summary>
    public PuzzleState m_State;
	public PuzzleKind m_Kind;
	/// <summary>
	/// Part and direction last passed to ChangeSprite.
	/// </summary>
	public PanelParts m_LastPart;
	public int m_LastDirection;
	//
	public exAtlas m_ChainAtlas;
    public exAtlas m_StayAtlas;
    /// <summary>
    /// Start and end positions of the current fall, captured by SetStateMove.
    /// </summary>
    UnityEngine.Vector3 m_StPos;
    UnityEngine.Vector3 m_EdPos;
    /// <summary>
    /// Fall progress from 0 to 1, used as the lerp factor. m_MoveTimePlus grows linearly and is
    /// squared into this value, so the fall speeds up.
    /// </summary>
    float m_MoveTime;
    float m_MoveTimePlus;
    bool m_Exploded;

    public exSprite m_NormalSprite;
	//
	WipePuzzleItem.ExecEvent UpdateState;


	/// <summary>
	/// Inits the panel.
	/// </summary>
void Start() {
		// GenerateAll sets the index right after Instantiate, which is before Start runs, so the
		// item is placed at its real cell.
		this.transform.localPosition = this.GetPuzzleLocalPos(this.m_Index);
		this.transform.localScale = UnityEngine.Vector3.one;
		// Removes the "(Clone)" suffix that Instantiate adds to names.
		this.name = this.name.Replace("(Clone)", string.Empty);
	}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
void Update() {

		if(WipeController.GetInstance().IsPause) {
			return;
		}

		if(this.UpdateState != null) {
			this.UpdateState();
		}
	}
	
    /// <summary>
    /// ステート STAY 
    /// </summary>
	public void SetStateStay() {
        // A dead item never returns to staying. This also applies to a fall that reaches its
        // target.
        if (this.IsState(PuzzleState.DEATH)) {
            return;
        }
		this.m_State = PuzzleState.STAY;
		this.UpdateState = new WipePuzzleItem.ExecEvent(ExecStateStay);
	}
	private void ExecStateStay() {
		UnityEngine.Vector2 aLength = GameParameter.PanelLength;
		// add gravity
		if(this.m_Index >= aLength.x) {
            bool hasItem = false;
            // The cell directly below is checked, and a value of 1 there means occupied.
            if(WipeController.GetInstance().MapIndex[this.m_Index - (int)aLength.x] == 1) {
                hasItem = true;
            }
			
            // down
			if(hasItem == false) {
                // Frees the current cell before claiming the one below, so no stale mark is left
                // behind.
                this.SetIndex(this.m_Index, false);
                this.SetIndex(this.m_Index - (int)aLength.x, true);
                // Moves one row at a time: when the move ends, the staying check runs again and
                // can drop the item further.
                this.SetStateMove();
			}
		}
	}

    /// <summary>
    /// ステート MOVE
    /// </summary>
    public void SetStateMove()
    {
        this.m_State = PuzzleState.MOVE;

        // Starts from the current on-screen position, which DestroyToUp places above the board.
        this.m_StPos = this.transform.localPosition;
        this.m_EdPos = this.GetPuzzleLocalPos(this.m_Index);

        this.m_MoveTime = 0.0f;
        this.m_MoveTimePlus = 0.0f;

        this.UpdateState = new WipePuzzleItem.ExecEvent(this.ExecStateMove);
    }
    private void ExecStateMove()
    {
        if (this.IsState(PuzzleState.DEATH))
        {
            return;
        }
        
        this.m_MoveTimePlus += UnityEngine.Time.deltaTime * GameParameter.PuzzleFallSpeedRate;
        // With a rate of 1 and a frame time of 0.1, the first frame gives plus 0.1 and time 0.11,
        // and the second gives plus 0.2 and time 0.25.
        this.m_MoveTime += UnityEngine.Time.deltaTime * GameParameter.PuzzleFallSpeedRate + this.m_MoveTimePlus * this.m_MoveTimePlus;
        
        // Clamped so the lerp lands exactly on the cell. The position below is still written on
        // this frame.
        if (this.m_MoveTime > 1.0f)
        {
            this.m_MoveTime = 1.0f;
            this.SetStateStay();
        }
        
        this.transform.localPosition = UnityEngine.Vector3.Lerp(this.m_StPos, this.m_EdPos, this.m_MoveTime);
    }

    /// <summary>
    /// Sets the index.
    /// </summary>
    /// <param name="iIndex"> item index. </param>
    public void SetIndex(int iIndex, bool taken)
    {
        // true marks the cell taken and false frees it. The index must lie inside MapIndex.
        m_Index = iIndex;
        if (taken == true) {
            WipeController.GetInstance().MapIndex[m_Index] = 1;
        } else {
            WipeController.GetInstance().MapIndex[m_Index] = 0;
        }
    }
    
    /// <summary>
    /// Gets the index.
    /// </summary>
    /// <returns> item index </returns>
    public int GetIndex()
    {
        return m_Index;
    }

    /// <summary>
    /// Resets the position.
    /// </summary>
    public void ResetPosition ()
    {
        this.transform.localPosition = this.GetPuzzleLocalPos(this.m_Index);
    }

    /// <summary>
    /// Moves the item above the top row and lets it fall back in.
    /// </summary>
    public void DestroyToUp()
    {
        UnityEngine.Vector2 aLength = GameParameter.PanelLength;
        this.SetIndex(this.m_Index, false);
        // Claims the cell in the same column one row past the top row. With width 6 and height 8,
        // cell 16 is freed and cell 4 + 48 = 52 is taken.
        this.SetIndex(this.m_Index % (int)aLength.x + (int)(aLength.x * aLength.y), true);

        // Drawn one row beyond the claimed cell, so the fall starts off the board. Gravity then
        // brings the item down into free rows.
        this.transform.localPosition = this.GetPuzzleLocalPos(this.m_Index + (int)aLength.x);

        this.SetStateMove();
    }

    /// <summary>
    /// Sets the sprite.
    /// </summary>
    /// <param name="iKind">I kind.</param>
    public void SetSprite(PuzzleKind iKind)
    {
        this.m_Kind = iKind;
		// Resetting to the plain part drops any chain look whenever the kind is set.
		this.ChangeSprite(PanelParts.DEFAULT_HEAD, 0);
        transform.name = "PuzzleItem";
        if (this.IsBombPanel(this.m_Kind)) {
            transform.name += "_Bomb";
        }else if (this.IsEggPanel(this.m_Kind)) {
            transform.name += "_Egg";
        }
    }
	public void ChangeSprite(PanelParts iPart, int iDirection) {

		exAtlas aAtlas;
		// Bombs and eggs always use the stay atlas, even when they are given a chain part.
		if( iPart == PanelParts.DEFAULT_HEAD || IsBombPanel(m_Kind) || IsEggPanel(m_Kind) ) {
			aAtlas = this.m_StayAtlas;
		} else {
			aAtlas = this.m_ChainAtlas;
		}
		
		this.m_NormalSprite.SetSprite(aAtlas, aAtlas.GetIndexByName(this.GetPanelName(this.m_Kind, iPart)), false);
		this.m_LastPart = iPart;
		this.m_LastDirection = iDirection;
		this.m_Exploded = false;
        
        
		UnityEngine.Vector3 aLocalRotate = UnityEngine.Vector3.zero;
		UnityEngine.Vector3 aLocalScale = new UnityEngine.Vector3(1.0f, 1.0f, 1.0f);
        
		// Direction codes come from ChainItems as drctV*10 + drctH. A code that is not listed
		// keeps zero rotation and unit scale.
		switch (iPart) {
		case PanelParts.DEFAULT_HEAD:
			break;
		
		case PanelParts.CONNECT_HEAD01:
		case PanelParts.CONNECT_TAIL01:
		case PanelParts.CONNECT_BODY11_S:
		case PanelParts.CONNECT_HEAD21:
			switch (iDirection) {
			case 0:		//	Up Head
				break;
			case 1:		//	Down
				break;
			case 2:		//	Right
				aLocalRotate.z = -90.0f;
				break;
			case 3:		//	Left
				aLocalRotate.z = 90.0f;
				break;
			
			case 10:		//	Right Head
				aLocalRotate.z = 180.0f;
				break;
			case 11:		//	Left
				break;
			case 12:		//	Up
				aLocalRotate.z = -90.0f;
				break;
			case 13:		//	Down
				aLocalRotate.z = 90.0f;
				break;
			
			case 20:		//	Down Head
				aLocalRotate.z = 180.0f;
				break;
			case 21:		//	Up
				break;
			case 22:		//	Right
				aLocalRotate.z = -90.0f;
				break;
			case 23:		//	Left
				aLocalRotate.z = 90.0f;
				break;
			
			case 30:		//	Left Head
				aLocalRotate.z = 180.0f;
				break;
			case 31:		//	Right
				break;
			case 32:		//	Up
				aLocalRotate.z = -90.0f;
				break;
			case 33:		//	Down
				aLocalRotate.z = 90.0f;
				break;
			}
			break;
		
		case PanelParts.CONNECT_BODY01_C:
			switch (iDirection) {
			case 0:		//	UP Right
				break;
			case 1:		//	Down Left
				break;
			case 2:		//	Right Down
				aLocalScale.x *= -1.0f;
				break;
			case 3:		//	Left	Up
				break;

			case 10:		//	Up	Left
				break;
			case 11:		//	Down	Right
				break;
			case 12:		//	Right	Up
				aLocalRotate.z = 180.0f;
				break;
			case 13:		//	Left	Down
				aLocalScale.y *= -1.0f;
				break;
			
			case 20:		//	Up	Right
				aLocalScale.x *= -1.0f;
				break;
			case 21:		// Down Left
				aLocalRotate.z = 180.0f;
				break;
			case 22:		//	Right	Down
				break;
			case 23:		//	Left	Up
				break;
			
			case 30:		//	Up	Left
				break;
			case 31:		//	Down	Right
				aLocalRotate.z = -90.0f;
				break;
			case 32:		//	Right	Up
				break;
			case 33:		//	Left	Down
				break;
			}
			break;
		}
		
		// Rotation goes on the parent, while the sprite itself is reset and only mirrored through
		// its scale.
		this.m_NormalSprite.transform.parent.transform.localRotation = UnityEngine.Quaternion.Euler(aLocalRotate);
		
		this.m_NormalSprite.transform.localRotation = UnityEngine.Quaternion.identity;
			this.m_NormalSprite.transform.localScale = aLocalScale;
		this.m_NormalSprite.transform.localPosition = UnityEngine.Vector3.zero;
	}
	public string GetPanelName(PuzzleKind iKind, PanelParts 	iPart) {
		// Bombs use fixed names. PANEL_06 and normal kinds combine the kind and the part. Eggs use
		// their base kind, and obstacles share a single name.
		string resName = GameParameter.PanelTexNameHead;
		if (iKind == PuzzleKind.PANEL_BOMB_SQUARE) {
			resName = "game_panel_bom";
		}else if (iKind == PuzzleKind.PANEL_BOMB_HORIZON) {
			resName = "game_panel_bom_x";
		} else if (iKind == PuzzleKind.PANEL_BOMB_VERTICAL) {
			resName = "game_panel_bom_y";
		} else if (iKind == PuzzleKind.PANEL_06) {
			resName += "_" + this.GetKindName(PuzzleKind.PANEL_06) + "_" + this.GetPartName(iPart);
		} else if(this.IsEggPanel(iKind)) {
			// Subtracting PANEL_EGG01 turns an egg kind back into its base kind's index in the
			// name table.
			resName += "_" + this.GetKindName((PuzzleKind)((int)iKind - (int)PuzzleKind.PANEL_EGG01)) + "_00";
		} else if (this.IsObstaclePanel(iKind)) {
			resName += "_g_00";
		} else {
			resName += "_" + this.GetKindName(iKind) + "_" + this.GetPartName(iPart);
		}
		return resName;
	}
	public string GetKindName(PuzzleKind iKind) {
		// Indexes the name table by the enum's numeric value.
		return GameParameter.PanelTexNameKinds[(int)iKind];
	}
	public string GetPartName(PanelParts 	iPart) {
		return GameParameter.GetPanelTexNameParts(iPart);
	}
	/// <summary>
	/// Obstacles count as normal here, because only bombs, eggs and PANEL_06 are excluded.
	/// </summary>
	public bool IsNormalPanel(PuzzleKind iKind) {
		if (this.IsBombPanel(iKind)) {
			return false;
		} else if(this.IsEggPanel(iKind)) {
            return false;
		} else if(iKind == PuzzleKind.PANEL_06) {
			return false;
		}
		return true;
	}
	
	public bool IsBombPanel(PuzzleKind iKind) {
		if(iKind == PuzzleKind.PANEL_BOMB_HORIZON
			|| iKind == PuzzleKind.PANEL_BOMB_VERTICAL
			|| iKind == PuzzleKind.PANEL_BOMB_SQUARE) {
			return true;
		}
		return false;
	}

    public bool IsEggPanel(PuzzleKind iKind) {
        if (iKind == PuzzleKind.PANEL_EGG01
            || iKind == PuzzleKind.PANEL_EGG02
            || iKind == PuzzleKind.PANEL_EGG03
            || iKind == PuzzleKind.PANEL_EGG04
            || iKind == PuzzleKind.PANEL_EGG05
            || iKind == PuzzleKind.PANEL_EGG06) {
            return true;
        }
        return false;
    }

    public bool IsObstaclePanel(PuzzleKind iKind) {
		if(iKind == PuzzleKind.PANEL_OBSTACLE
			|| iKind == PuzzleKind.PANEL_OBSTACLE_TARGET) {
			return true;
		}
		return false;
	}


    /// <summary>
    /// Gets the puzzle local position.
    /// </summary>
    /// <returns> puzzle position.</returns>
    /// <param name="iIndex"> 現在の index.</param>
    public UnityEngine.Vector3 GetPuzzleLocalPos(int iIndex) {

		UnityEngine.Vector2 	aLength = GameParameter.PanelLength;
		UnityEngine.Vector2 	aSize = GameParameter.WipePanelSize;
		float aPadding = GameParameter.WipePanelPadding;
		// Centres the grid on the parent. With width 6, column 0 sits at -2.5 cells and column 5
		// at +2.5, and each step is the panel size plus padding. Higher rows get a larger y, so
		// row 0 is the bottom row.
		float aX = (UnityEngine.Mathf.Floor(iIndex%aLength.x) - aLength.x/2 + 0.5f) * (aSize.x 	+	aPadding);
		float aY = (UnityEngine.Mathf.Floor(iIndex/aLength.x) - aLength.y/2 + 0.5f)	 * (aSize.y 	+	aPadding);
		UnityEngine.Vector3 aLocalPos = new UnityEngine.Vector3(aX, aY, 0.0f);

		return aLocalPos;
    }

    //////////////////////////////////////////////
    // サブ
    //////////////////////////////////////////////
    //
    private bool IsState ( PuzzleState iState )
    {
        return ( iState == this.m_State );
    }
}
