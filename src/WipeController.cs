/// <summary>
/// Replays queued board messages as animations on a grid of panel items that it creates and owns.
/// GenerateAll builds one item per grid cell and resets the queue. AddMessage appends messages, and
/// Update starts the next one only while no replay is running, so messages play strictly one after
/// another. A replay may draw a bomb chain, previews new kinds, sends cleared panels above the
/// board, and after a second forces every item to the message's indices and kinds. MapIndex is
/// shared with the items, which mark cells taken or free as they move.
/// </summary>
public class WipeController : Singleton<WipeController> {
    
    ///////////////////////////////////////////////////////////////////////////////////////////////
    //	Internal
    ///////////////////////////////////////////////////////////////////////////////////////////////
    //
    [UnityEngine.SerializeField]
    private WipePuzzleItem m_PuzzlePrefab;
    /// <summary>
    /// Cell occupancy, 1 for taken and 0 for free. Items write it through SetIndex and read it in
    /// their gravity step, and GenerateAll recreates it.
    /// </summary>
    public int[] MapIndex;
    /// <summary>
    /// Position in m_MessageList of the next message to replay. Played messages are kept in the
    /// list, not removed.
    /// </summary>
    private int m_MessageSeq;
    /// <summary>
    /// True while a replay coroutine runs, so replays never overlap.
    /// </summary>
    private bool m_Block;
    private bool m_IsPause;
    /// <summary>
    /// Indexed both by the ids in a message's destroyed array and, in ApplyItemStatus, by position.
    /// Its order is the creation order from GenerateAll.
    /// </summary>
    public System.Collections.Generic.List<WipePuzzleItem> m_PuzzleList = new System.Collections.Generic.List<WipePuzzleItem>();
    public System.Collections.Generic.List<GameMessageModel> m_MessageList = new System.Collections.Generic.List<GameMessageModel>();
    //
public bool IsPause { get { return this.m_IsPause; }  set { this.m_IsPause = value; } }	//


    /// <summary>
	/// Start this instance.
	/// </summary>
void Start() {
		if(this.m_PuzzleList == null) {
			this.m_PuzzleList = new System.Collections.Generic.List<WipePuzzleItem>();
			this.m_PuzzleList.Clear();
		}

	}
	
    /// <summary>
	/// Update this instance.
	/// </summary>
void Update() {

        // Pausing stops new replays from starting, but a coroutine already running carries on.
        if (this.IsPause) {
            return;
        }

       
        if(this.m_Block == false) {
            // At most one message starts per frame, and only after the previous replay has cleared
            // m_Block.
            if(this.m_MessageSeq < this.m_MessageList.Count) {
                GameMessageModel aMessage = this.m_MessageList[this.m_MessageSeq];
                this.PlayDestroyItems(aMessage.destroyed, aMessage.type, aMessage.indices, aMessage.kinds);
                this.m_MessageSeq++;
            }
        }
    }


    /// <summary>
    /// Adds the message.
    /// </summary>
    /// <param name="message">Message.</param>
public void AddMessage(GameMessageModel message) {
        this.m_MessageList.Add(message);
    }
    
    /// <summary>
	/// Plays the destroy items.
	/// </summary>
	/// <param name="items">Items.</param>
	/// <param name="actionType">Action type.</param>
	/// <param name="indices">Indices.</param>
	/// <param name="kinds">Kinds.</param>
public void PlayDestroyItems(int[] items, int actionType, int[] indices, int[] kinds) {
	    // Returns at once, while the replay itself runs over several frames.
	    this.StartCoroutine(this.IE_PlayDestroyItems(items, actionType, indices, kinds));
	}
private System.Collections.IEnumerator IE_PlayDestroyItems(int[] items, int actionType, int[] indices, int[] kinds) {

		// Set before the first yield so that the next frame's Update cannot start another message.
		this.m_Block = true;
		UnityEngine.Vector2 aLength = GameParameter.PanelLength;
		bool isWhite = false;
		bool isHorizon = false;
		bool isVertical = false;
		PuzzleKind eggKind = PuzzleKind.NONE;
		PuzzleKind kind;
		WipePuzzleItem aItem;

		// BOMB chain effect
		if(actionType == 1 && items.Length > 1) {
			
			// get kind
			aItem = this.m_PuzzleList[items[0]];
			// If the first panel is PANEL_06, the chain's kind is taken from the second panel, and
			// the kept panel later becomes an egg of that kind.
			kind = aItem.m_Kind;
			if(kind == PuzzleKind.PANEL_06)  {
				isWhite = true;
				kind = this.m_PuzzleList[items[1]].m_Kind;
				eggKind = kind;
			}

			// check if all chained panel is the same kind
			bool checkKind = true;
			// Starts at 1, so the first panel is exempt. For example, kinds [PANEL_06, A, A] pass
			// and [A, B] fail.
			for(int i = 1; i < items.Length; i++) {
				aItem = this.m_PuzzleList[items[i]];
				if(kind != aItem.m_Kind) {
					checkKind = false;
					break;
				}
			}

			// chain effect action
			if(checkKind == true) {
				// Both flags stay true only while every panel shares the first one's column
				// (vertical) or row (horizontal). Two panels side by side leave only isHorizon
				// set.
				isHorizon = true;
				isVertical = true;
				int prev_x = -1;
				int prev_y = -1;
				System.Collections.Generic.List<WipePuzzleItem> chainList = new System.Collections.Generic.List<WipePuzzleItem>();
				for(int i = 0; i < items.Length; i++) {
					aItem = this.m_PuzzleList[items[i]];
					// Converts a cell index to coordinates: with a width of 6, index 16 gives x 4
					// and y 2.
					int x = aItem.GetIndex() % (int)aLength.x;
					int y = (int)(aItem.GetIndex() / aLength.x);
					if(i > 0) {
						isVertical = isVertical && (x == prev_x);
						isHorizon = isHorizon &&  (y == prev_y);
					}
					prev_x = x;
					prev_y = y;

					// to change sprite
					chainList.Add(aItem);
					// Redraws the growing chain after each added panel, with a short pause, so the
					// path appears link by link.
					if(i > 0) {
	                	this.ChainItems(chainList);
						yield return new UnityEngine.WaitForSeconds(0.05f);
					}
				}
				yield return new UnityEngine.WaitForSeconds(0.1f);
			}
		}
		
		// step 1.
		// to calculate destory index and change sprite
		for(int i = 0; i < items.Length; i++) {

			aItem = this.m_PuzzleList[items[i]];
			int x  = aItem.GetIndex() % (int)aLength.x;
            int y  = (int)(aItem.GetIndex() / aLength.x);
		    int up = 0;
            
			for(int j = 0; j < items.Length; j++) {

				if(i == j) {
					continue;
				}

				WipePuzzleItem aItem_ = this.m_PuzzleList[items[j]];
				int x_ = aItem_.GetIndex() % (int)aLength.x;
				int y_ = (int)(aItem_.GetIndex() / aLength.x);

				if(x_ == x && items[i] < items[j]) {
					up++;
				}				
			}

			// up counts the other cleared panels in the same column that have a larger item id.
			// With height 8, width 6 and two cleared panels in column 3, the lower id gets row 6
			// (cell 39) and the other gets row 7 (cell 45).
			int targetIndex = x + (int)( (GameParameter.PanelLength.y - 1 - up) * aLength.x);
			// indices[n] is item n's final cell, so this finds the item that ends up at the target
			// cell and previews that item's new kind. A result of -1 leaves the sprite unchanged.
			int targetItem = System.Array.IndexOf(indices, targetIndex);
			if(targetItem >= 0) {

				// kind
				PuzzleKind k = (PuzzleKind)kinds[targetItem];
				aItem.SetSprite(k);
			}
		}
		
		// step 2.
		// to destroy and crash
		for(int i = 0; i < items.Length; i++) {
			aItem = this.m_PuzzleList[items[i]];
			// Only the last panel of a bomb action with at least ChangeBombCountMin panels stays
			// and becomes special. Egg wins over horizontal, horizontal wins over vertical, and
			// square is the fallback.
			if( i == items.Length - 1 && actionType == 1 && items.Length >= GameParameter.ChangeBombCountMin ) {
				if(isWhite == true) {
					// Adds the chain kind's numeric value to PANEL_EGG01. GetPanelName reverses
					// this by subtracting it.
					aItem.SetSprite((PuzzleKind)((int)eggKind + (int)PuzzleKind.PANEL_EGG01));
				} else if(isHorizon == true) {
					aItem.SetSprite(PuzzleKind.PANEL_BOMB_HORIZON);	
				} else if(isVertical == true) {
					aItem.SetSprite(PuzzleKind.PANEL_BOMB_VERTICAL);
			    } else {
					aItem.SetSprite(PuzzleKind.PANEL_BOMB_SQUARE);
				}
			} else {
				aItem.DestroyToUp();
			}
		}

		// A fixed one-second wait lets the falls play out before ApplyItemStatus forces the final
		// positions.
		yield return new UnityEngine.WaitForSeconds(1.0f);
        
        // item
        this.ApplyItemStatus(indices, kinds);
        
        // end
		this.m_Block = false;

        yield  break;
	}


    /// <summary>
	/// Applies the index.
	/// </summary>
	/// <param name="indices">Indices.</param>
	/// <param name="kinds">Kinds.</param>
public void ApplyItemStatus(int[] indices, int[] kinds) {       
		// Walks the full cell count, so indices and kinds need at least width × height entries.
		// Item i is given cell indices[i] and kind kinds[i].
		for(int i = 0; i < GameParameter.PanelLength.x * GameParameter.PanelLength.y; i++) {
			int index = indices[i];
			PuzzleKind kind = (PuzzleKind)kinds[i];
			
			WipePuzzleItem aItem = this.m_PuzzleList[i];
			// set index and kind
			aItem.SetIndex(index, true);
			aItem.SetSprite(kind);
			aItem.ResetPosition();
		}
	}
	

    /// <summary>
	/// Generates all.
	/// </summary>
	public void GenerateAll(int[] initialKinds) {

		// Destroys the existing items first, so that regenerating does not stack duplicate items.
		this.ClearPuzzleList();
        this.MapIndex = new int[56];
        
		for(int i = 0; i < GameParameter.PanelLength.x * GameParameter.PanelLength.y; i++) {
			WipePuzzleItem aItem = UnityEngine.Object.Instantiate(this.m_PuzzlePrefab) as WipePuzzleItem;
			aItem.transform.parent = this.transform;

			// Each item's starting cell equals its list position, so item id and cell match until
			// the first replay.
			aItem.SetIndex(this.m_PuzzleList.Count, true);
            // If initialKinds is short, the remaining items keep the prefab's sprite and kind.
            if (i < initialKinds.Length) {
                aItem.SetSprite((PuzzleKind)initialKinds[i]);
            }
			aItem.SetStateStay();

			this.m_PuzzleList.Add(aItem);
		}
        // Drops the old queue and position so that a new board does not replay messages meant for
        // the previous one.
        this.m_MessageList.Clear();
        this.m_MessageSeq = 0;
        this.m_Block      = false;
	}

	/// <summary>
	/// Clears the puzzle list.
	/// </summary>
	public void ClearPuzzleList() {
		if(this.m_PuzzleList.Count > 0) {
			foreach(WipePuzzleItem p in this.m_PuzzleList) {
				// Unity destroys objects at the end of the frame, so the list is cleared right
				// away to drop the references.
				UnityEngine.Object.Destroy(p.gameObject);
			}
		}
		this.m_PuzzleList.Clear();	
	}
	
	/// <summary>
	/// Chains the items.
	/// </summary>
	/// <param name="aItems">Items.</param>
	public void ChainItems(System.Collections.Generic.List<WipePuzzleItem> aItems) {
			
		UnityEngine.Vector2 aLength = GameParameter.PanelLength;
		// Each item gets a part and a direction code drctV*10 + drctH, where 0 to 3 mean up, down,
		// right and left by the inline notes. At least two items are required because the head
		// reads its next neighbour.
		for(int i = 0; i < aItems.Count; i++) {
			PanelParts part = PanelParts.DEFAULT_HEAD;
			int drctV = 0;
			int drctH = 0;

			if(i == 0) {
				if(aItems[i].GetIndex()%aLength.x != aItems[i + 1].GetIndex()%aLength.x) {
					// 右　左
					drctH = aItems[i + 1].GetIndex()%aLength.x < aItems[i].GetIndex()%aLength.x ? 2 : 3;
				}else if (aItems[i].GetIndex()/aLength.x != aItems[i + 1].GetIndex()/aLength.x){
					// 上　下
					drctV = aItems[i + 1].GetIndex()/aLength.x < aItems[i].GetIndex()/aLength.x ? 0 : 1;
				}
			}else if (i == aItems.Count-1) {
				if(aItems[i].GetIndex()%aLength.x != aItems[i - 1].GetIndex()%aLength.x) {
					// 右　左
					drctH = aItems[i].GetIndex()%aLength.x < aItems[i - 1].GetIndex()%aLength.x ? 2 : 3;
				}else if (aItems[i].GetIndex()/aLength.x != aItems[i - 1].GetIndex()/aLength.x){
					// 上　下
					drctV = aItems[i].GetIndex()/aLength.x < aItems[i - 1].GetIndex()/aLength.x ? 0 : 1;
				}
			}else{
				if(aItems[i].GetIndex()%aLength.x != aItems[i - 1].GetIndex()%aLength.x) {
					// 右　左
					drctV = aItems[i].GetIndex()%aLength.x > aItems[i - 1].GetIndex()%aLength.x ? 2 : 3;
				}else if (aItems[i].GetIndex()/aLength.x != aItems[i - 1].GetIndex()/aLength.x){
					// 上　下
					drctV = aItems[i].GetIndex()/aLength.x < aItems[i - 1].GetIndex()/aLength.x ? 0 : 1;
				}
				if(aItems[i + 1].GetIndex()%aLength.x != aItems[i].GetIndex()%aLength.x) {
					// 右　左
					drctH = aItems[i + 1].GetIndex()%aLength.x < aItems[i].GetIndex()%aLength.x ? 2 : 3;
				}else if (aItems[i + 1].GetIndex()/aLength.x != aItems[i].GetIndex()/aLength.x){
					// 上　下
					drctH = aItems[i + 1].GetIndex()/aLength.x > aItems[i].GetIndex()/aLength.x ? 0 : 1;
				}
			}
			
			//	Head
			if(i == 0) {
				part = PanelParts.CONNECT_HEAD01;
			} else if(i == aItems.Count - 1) {//	Tail
				part = PanelParts.CONNECT_TAIL01;
			} else if((drctV <= 1 && drctH <= 1) || (drctV >= 2 && drctH >= 2)) {//	Body Strate
				part = PanelParts.CONNECT_BODY11_S;
			} else {//	Body Cornder
				part = PanelParts.CONNECT_BODY01_C;
			}

			// Recolours each link to the first item's kind. SetSprite also resets the part, but
			// after the first call the kinds match, so later calls skip this step.
			if (aItems[0].m_Kind != aItems[i].m_Kind) {
				aItems[i].SetSprite(aItems[0].m_Kind);
			}
			
			// Only the last two items are re-parted on each call. The list grows by one per call,
			// so the old tail becomes a body piece and earlier links keep their parts.
			if( i >= aItems.Count - 2 ) {
				aItems[i].ChangeSprite(part, drctV * 10 + drctH);
			}
		}
	}
}
