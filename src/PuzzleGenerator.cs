/*
 * A Unity singleton that builds a grid of puzzle panels, turns touch or mouse input into drags
 * that chain compatible panels, and on release either scores and clears the chain or turns its
 * last panel into a bomb or egg. Update drives the frame: shake first, then input through
 * CheckTouch into TouchScreen, which raycasts panels and grows neighbour colliders with
 * SideBlockScale. ChainItems repaints the chain while ReleaseToDestroy settles it. m_PuzzleList
 * and m_PressList are the shared state. GenerateAll must run before any index lookup, map access
 * or point label use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// パズルジェネレータクラス
/// </summary>
public class PuzzleGenerator : Singleton<PuzzleGenerator>
{
	// タッチ操作有効フラグ
	private bool m_IsTouch;
	// 先頭パネルの属性
	public PuzzleKind m_FirstPanelKind;

	//! パネルプレハブ
	public PuzzleItem m_PuzzlePrefab;
	//! リリースパーティクルプレハブ
	public GameObject m_ReleaseParticlePrefab;
	public GameObject m_BlackParticlePrefab;
	public GameObject m_BombParticlePrefab;
	public GameObject m_EggConEffPrefab;
	public GameObject m_BombConEffPrefab;
	//! パネル表示用アトラス
	public exAtlas m_StayAtlas;
	public exAtlas m_ChainAtlas;

	public GameObject m_PointLabel;

	//! パネルリスト
	public List<PuzzleItem> m_PuzzleList;
	//! リリースパネルリスト
	public List<PuzzleItem> m_PressList;

	/// <summary>
	/// Point labels keyed by cell index; built once, on the first GenerateAll, and kept across
	/// later regenerations.
	/// </summary>
	public Dictionary<int, PointLabel> m_PointLabelList;
	/// <summary>
	/// Same labels in plain list form, filled only when Property.release is false.
	/// </summary>
	public List<PointLabel> m_PointLabelListList;

	//! 前回の入力位置
	private Vector3 mPrevInputPosition;

	//! ポーズチェック
	private bool m_IsPause;
	public bool IsPause
	{
		get { return m_IsPause; }
		set { m_IsPause = value; }
	}

	/// <summary>
	/// タッチ操作有効
	/// </summary>
	public bool IsTouch
	{
		get { return m_IsTouch; }
		set { m_IsTouch = value; }
	}

	private bool m_IsVibe;

	/// <summary>
	/// バイブオプション
	/// </summary>
	public bool IsVibe
	{
		get { return m_IsVibe; }
		set { m_IsVibe = value; }
	}

	//! 画面の揺れ関連
	private float m_ShakeTime;
	/// <summary>
	/// Local position captured when a shake starts; ExecShake returns the transform here every
	/// frame and at the end.
	/// </summary>
	private Vector3 m_BaseLocalPos;
    /// <summary>
    /// Nulled by ClearPuzzleList and reallocated by GenerateAll, so SetMapIndex and GetMapIndex
    /// need a generated board.
    /// </summary>
    [SerializeField]
    public int[] m_MapIndex;

	/// <summary>
	/// 列の属性
	/// </summary>
	public PuzzleKind FirstPanelKind
	{
		get { return m_FirstPanelKind; }
		set { m_FirstPanelKind = value; }
	}

	private int m_TraceSEHandle;

	/// <summary>
	/// SEハンドル
	/// </summary>
	public int TraceSEHandle
	{
		get { return m_TraceSEHandle; }
		set { m_TraceSEHandle = value; }
	}

    /// <summary>
    /// StayAtlas
    /// </summary>
    public exAtlas StayAtlas
    {
        get { return m_StayAtlas; }
    }

    /// <summary>
    /// ChainAtlas
    /// </summary>
    public exAtlas ChainAtlas
    {
        get { return m_ChainAtlas; }
    }
    /// <summary>
    /// Last panel whose neighbours had their colliders enlarged, so the next move can shrink them
    /// before enlarging around the new panel.
    /// </summary>
    private PuzzleItem prevItem;
    /// <summary>
    /// 開始時の処理
    /// </summary>
    void Start()
	{
		// The lists may already be set from the inspector; they are only created when missing.
		if (m_PuzzleList == null)
		{
			m_PuzzleList = new List<PuzzleItem>();
			m_PuzzleList.Clear();
		}
		if (m_PressList == null)
		{
			m_PressList = new List<PuzzleItem>();
			m_PressList.Clear();
		}
		//フィーバー演出設定
		TimeManager.GetInstance().OnTimeEvent = ()=>{
			// The timed event picks a random idle, normal, non-obstacle panel outside the current
			// drag and makes it PANEL_06, the kind PanelConnectable lets link to anything.
			var candidates=m_PuzzleList.ToArray().Where(item=>item.m_State==PuzzleState.STAY&&item.IsNormalPanel(item.m_Kind)&&!item.IsObstaclePanel(item.m_Kind)&&!m_PressList.Contains(item));
			if(candidates.Count()>0) {
				var n=UnityEngine.Random.Range(0,candidates.Count());
				candidates.ElementAt(n).SetSprite(PuzzleKind.PANEL_06);
			}
		};
		// Interval and table for the timed event come from GameParameter.
		TimeManager.GetInstance().EventInterbal=GameParameter.WhiteTimeInterbal;
		TimeManager.GetInstance().EventTable=GameParameter.WhiteTimeTable;
	}

	/// <summary>
	/// 毎フレーム呼び出される更新処理
	/// </summary>
	void Update()
	{
		// Pause also freezes the shake, because ExecShake runs after this return.
		if (IsPause) return;
		ExecShake();

		// Shake still runs while touch is disabled; only input handling stops here.
		if (!m_IsTouch) return;

		if (!GameController.IsGameState()) return;

		CheckTouch();
	}
    
    /// <summary>
	/// 操作関連
	/// </summary>
	void CheckTouch()
	{
        // lossyScale.x scales the panel-size thresholds below so the jump test matches the board's
        // on-screen size.
        float rate = transform.lossyScale.x;
        Vector3 iInputPosition = Vector3.zero;
        Vector3 worldPosition;
        TouchPhase inputPhase = TouchPhase.Stationary;
        // Only the first touch is read; with no touch the mouse path is used.
        if (UnityEngine.Input.touchCount > 0)
        {
            iInputPosition = UnityEngine.Input.GetTouch(0).position;
            inputPhase = UnityEngine.Input.GetTouch(0).phase;
            worldPosition = GameController.GetInstance().m_GameUICamera.ScreenToWorldPoint(iInputPosition) + Vector3.back;
            if (inputPhase == TouchPhase.Moved || inputPhase == TouchPhase.Ended)
            {
                // If the pointer moved more than two panels in either axis since the last handled
                // point, an extra Moved is sent at the midpoint so a panel between the two samples
                // can still be hit.
                if (Mathf.Abs(worldPosition.x - mPrevInputPosition.x)>GameParameter.PanelSize.x*2.0f*rate ||
                    Mathf.Abs(worldPosition.y - mPrevInputPosition.y) > GameParameter.PanelSize.y * 2.0f * rate)
                {
                    Vector3 middlePosition = (worldPosition + mPrevInputPosition) * 0.5f;
                    TouchScreen(middlePosition, TouchPhase.Moved);
                }
            }
        }
        else
        {
            // Vector3.back puts the ray origin in front of the panels, since TouchScreen casts
            // toward +Z.
            worldPosition = GameController.GetInstance().m_GameUICamera.ScreenToWorldPoint(Input.mousePosition) + Vector3.back;
            // Mouse input is turned into touch phases: press gives Began, any position change
            // gives Moved, release gives Ended.
            if (Input.GetMouseButtonDown(0))
            {
                inputPhase = TouchPhase.Began;
                mPrevInputPosition = worldPosition;
            }
            if (mPrevInputPosition != worldPosition)
            {
                inputPhase = TouchPhase.Moved;
                if (inputPhase == TouchPhase.Moved || inputPhase == TouchPhase.Ended)
                {
                    if (Mathf.Abs(worldPosition.x - mPrevInputPosition.x) > GameParameter.PanelSize.x * 2.0f * rate ||
                        Mathf.Abs(worldPosition.y - mPrevInputPosition.y) > GameParameter.PanelSize.y * 2.0f * rate)
                    {
                        Vector3 middlePosition = (worldPosition + mPrevInputPosition) * 0.5f;
                        TouchScreen(middlePosition, TouchPhase.Moved);
                    }
                }
                mPrevInputPosition = worldPosition;
            }
            // Set after the Moved check, so a frame with both movement and release reports Ended.
            if (Input.GetMouseButtonUp(0))
            {
                inputPhase = TouchPhase.Ended;
                worldPosition = GameController.GetInstance().m_GameUICamera.ScreenToWorldPoint(Input.mousePosition);
            }
            iInputPosition = Input.mousePosition;
        }
        // The real sample is always handed on, after any midpoint sample, so the midpoint is
        // processed first.
        TouchScreen(worldPosition, inputPhase);
	}

	/// <summary>
	/// スクリーンを触った時
	/// </summary>
	/// <param name="worldPosition">スクリーン位置</param>
	/// <param name="aInputPhase">タッチイベント設定</param>
	private void TouchScreen(Vector3 worldPosition, TouchPhase aInputPhase)
	{
		// Each phase raycasts along +Z up to 1000 units on the puzzle layer and acts only if the
		// hit object has a PuzzleItem.
		if (aInputPhase == TouchPhase.Began)
		{
			//! 触ったときに Ray 飛ばしてパネルを捕まえる。
			Ray ray = new Ray(worldPosition, Vector3.forward);
			RaycastHit hitInfo;
			// Began starts a new chain from the hit panel and enlarges its neighbours' colliders
			// at once.
			if (Physics.Raycast(ray, out hitInfo, 1000.0f, GameParameter.PuzzleLayer.value))
			{
				//! Rayが当った先にパネルがあれば処理。
				PuzzleItem iItem = hitInfo.collider.gameObject.GetComponent<PuzzleItem>();
				if (iItem != null)
				{
					iItem.OnPressItem();
                    prevItem = iItem;
                    // 初回は長押し操作を行わないためSideBlockScaleを流す
                    SideBlockScale(iItem);
				}
			}
			// Stored even on a miss so the next jump test in CheckTouch measures from here.
			mPrevInputPosition = worldPosition;
		}
		else if (aInputPhase == TouchPhase.Moved)
		{
			// Moved samples are ignored unless the Fire1 button is held.
			if (!Input.GetButton("Fire1"))
			{
				return;
			}

			mPrevInputPosition = worldPosition;

			//! 触ったときに Ray 飛ばしてパネルを捕まえる。
			Ray ray = new Ray(worldPosition, Vector3.forward);
			RaycastHit hitInfo;
			if (Physics.Raycast(ray, out hitInfo, 1000.0f, GameParameter.PuzzleLayer.value))
			{
				//! Rayが当った先にパネルがあれば処理。
				PuzzleItem iItem = hitInfo.collider.gameObject.GetComponent<PuzzleItem>();
				// With an empty press list the hit panel becomes the head, as in Began; a drag
				// that starts off the panels can still begin a chain this way.
				if (iItem != null)
				{
                    // まだ何も触れていない場合
                    if (m_PressList.Count <= 0)
                    {
                        iItem.OnPressItem();
                        prevItem = iItem;
                        // 初回は長押し操作を行わないためSideBlockScaleを流す
                        SideBlockScale(iItem);
                        return;
                    }
                    // 長押し有効
                    if (iItem.OnMouseOverItem())
                    {
                        // 前に触ったアイテムを通常判定に戻す
                        SideBlockScaleReset(prevItem);
                        SideBlockScale(iItem);
                        // 直線つなぎで色変更
                        ChainItems();
                        prevItem = iItem;
                    }
                    else if (m_PressList.Count == 1)
                    {
                        // A single pressed panel that gains no new neighbour keeps playing its
                        // moved animation.
                        m_PressList[0].PlayMovedAnim();
                    }
				}
			}
		}
		else if (aInputPhase == TouchPhase.Ended)
		{
			// Ended runs the same hit handling as Moved without the Fire1 check, then settles the
			// chain.
			mPrevInputPosition = worldPosition;

			//! 触ったときに Ray 飛ばしてパネルを捕まえる。
			Ray ray = new Ray(worldPosition, Vector3.forward);
			RaycastHit hitInfo;
			if (Physics.Raycast(ray, out hitInfo, 1000.0f, GameParameter.PuzzleLayer.value))
			{
				//! Rayが当った先にパネルがあれば処理。
				PuzzleItem iItem = hitInfo.collider.gameObject.GetComponent<PuzzleItem>();
				if (iItem != null)
				{
                    // まだ何も触れていない場合
                    if (m_PressList.Count <= 0)
                    {
                        iItem.OnPressItem();
                        prevItem = iItem;
                        // 初回は長押し操作を行わないためSideBlockScaleを流す
                        SideBlockScale(iItem);
                        return;
                    }
                    // 長押し有効
                    if (iItem.OnMouseOverItem())
                    {
                        // 前に触ったアイテムを通常判定に戻す
                        SideBlockScaleReset(prevItem);
                        SideBlockScale(iItem);
                        // 直線つなぎで色変更
                        ChainItems();
                        prevItem = iItem;
                    }
                    else if (m_PressList.Count == 1)
                    {
                        m_PressList[0].PlayMovedAnim();
                    }
				}
			}
			// Clears m_PressList in every outcome, so the next press starts a fresh chain.
			ReleaseToDestroy();
			// Reset after release; ReleaseToDestroy reads FirstPanelKind to choose the egg kind,
			// so it must run first.
			FirstPanelKind = PuzzleKind.NONE;
		}
        else if (aInputPhase == TouchPhase.Stationary && m_PressList.Count == 1)
        {
            // A held single panel with no movement keeps animating.
            m_PressList[0].PlayMovedAnim();
        }
	}

    /// <summary>
    /// パネルが連結出来るかチェック
    /// </summary>
    bool PanelConnectable(PuzzleKind current, PuzzleKind next)
    {
        // Kinds link when equal or when either is PANEL_06, but never into an obstacle kind; for
        // example PANEL_02 to PANEL_06 is true and PANEL_06 to PANEL_OBSTACLE is false.
        return (current == next || current == PuzzleKind.PANEL_06 || next == PuzzleKind.PANEL_06) &&
            next != PuzzleKind.PANEL_OBSTACLE && next != PuzzleKind.PANEL_OBSTACLE_TARGET;
    }

    /// <summary>
    /// SideBlockの判定を大きくする
    /// </summary>
    private void SideBlockScale(PuzzleItem item)
    {
        // Enlarges the colliders of up to four neighbours that can link to the item: horizontal
        // ones with ColliderScaleUp(true), vertical ones with false. This makes the next drag step
        // easier to land.
        PuzzleItem target;
        int sideIndex;
        // 右
        sideIndex = SideIndex(item.GetIndex(), Side.RIGHT);
        target = GetItem(sideIndex);
        if (sideIndex >= 0 && target != null && PanelConnectable(item.m_Kind, target.m_Kind))
        {
            target.ColliderScaleUp(true);
        }
        // 左
        sideIndex = SideIndex(item.GetIndex(), Side.LEFT);
        target = GetItem(sideIndex);
        if (sideIndex >= 0 && target != null && PanelConnectable(item.m_Kind, target.m_Kind))
        {
            target.ColliderScaleUp(true);
        }
        // 上
        sideIndex = SideIndex(item.GetIndex(), Side.UP);
        target = GetItem(sideIndex);
        if (sideIndex >= 0 && target != null && PanelConnectable(item.m_Kind, target.m_Kind))
        {
            target.ColliderScaleUp(false);
        }
        // 下
        sideIndex = SideIndex(item.GetIndex(), Side.DOWN);
        target = GetItem(sideIndex);
        if (sideIndex >= 0 && target != null && PanelConnectable(item.m_Kind, target.m_Kind))
        {
            target.ColliderScaleUp(false);
        }
    }
    /// <summary>
    /// SideBlockの判定を元に戻す
    /// </summary>
    private void SideBlockScaleReset(PuzzleItem item)
    {
        // Mirrors SideBlockScale with the same connectability test, so a neighbour enlarged for
        // this item is the one reset.
        PuzzleItem target;
        int sideIndex;
        // 右
        sideIndex = SideIndex(item.GetIndex(), Side.RIGHT);
        target = GetItem(sideIndex);
        if (sideIndex >= 0 && target != null && PanelConnectable(item.m_Kind, target.m_Kind))
        {
            target.ColliderReset();
        }
        // 左
        sideIndex = SideIndex(item.GetIndex(), Side.LEFT);
        target = GetItem(sideIndex);
        if (sideIndex >= 0 && target != null && PanelConnectable(item.m_Kind, target.m_Kind))
        {
            target.ColliderReset();
        }
        // 上
        sideIndex = SideIndex(item.GetIndex(), Side.UP);
        target = GetItem(sideIndex);
        if (sideIndex >= 0 && target != null && PanelConnectable(item.m_Kind, target.m_Kind))
        {
            target.ColliderReset();
        }
        // 下
        sideIndex = SideIndex(item.GetIndex(), Side.DOWN);
        target = GetItem(sideIndex);
        if (sideIndex >= 0 && target != null && PanelConnectable(item.m_Kind, target.m_Kind))
        {
            target.ColliderReset();
        }
    }
    // Indexからパネルアイテムを取得
    private PuzzleItem GetItem(int index)
    {
        // Linear search by panel index; returns null when no panel holds that index.
        foreach (var item in m_PuzzleList)
        {
            if (item.GetIndex() == index)
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// パネルのつなぎ演出
    /// </summary>
    public void ChainItems()
    {
        // Assumes at least two pressed panels, because the head reads chain[1].
        PuzzleItem[] chain = m_PressList.ToArray();
        // Each pressed panel gets direction codes from its row and column, taken with % and / by
        // the board width. X describes the link to the previous panel and Y the link to the next;
        // the sprite code is X*10+Y.
        Vector2 panelLengthVector = GameParameter.PanelLength;
        for (int index = 0; index < chain.Length; index++)
        {
            // For a head or tail only one of X or Y is set, and the other stays 0.
            PanelParts panelParts = PanelParts.DEFAULT_HEAD;
            int X = 0;
            int Y = 0;
            // 先頭
            if (index == 0)
            {
                // XUpdate 
                if (chain[0].GetIndex() % panelLengthVector.x != chain[1].GetIndex() % panelLengthVector.x)
                {
                    // Head to next, column changed: Y is 2 if the next panel lies to the left,
                    // otherwise 3. With width 5, head 6 and next 7 give Y=3, so code 3.
                    Y = chain[1].GetIndex() % panelLengthVector.x < chain[0].GetIndex() % panelLengthVector.x ? 2 : 3;
                }
                // YUpdate 
                else if (chain[0].GetIndex() / panelLengthVector.x != chain[1].GetIndex() / panelLengthVector.x)
                {
                    // Division here is float, but it is reached only when the columns match, so
                    // differing quotients mean differing rows; X is 0 if the next row is lower,
                    // otherwise 1.
                    X = chain[1].GetIndex() / panelLengthVector.x < chain[0].GetIndex() / panelLengthVector.x ? 0 : 1;
                }
            }
            // 末尾
            else if (index == chain.Length - 1)
            {
                // XUpdate 
                if (chain[index].GetIndex() % panelLengthVector.x != chain[index - 1].GetIndex() % panelLengthVector.x)
                {
                    // Tail uses the same rule as the head, comparing itself with the previous
                    // panel.
                    Y = chain[index].GetIndex() % panelLengthVector.x < chain[index - 1].GetIndex() % panelLengthVector.x ? 2 : 3;
                }
                // YUpdate 
                else if (chain[index].GetIndex() / panelLengthVector.x != chain[index - 1].GetIndex() / panelLengthVector.x)
                {
                    X = chain[index].GetIndex() / panelLengthVector.x < chain[index - 1].GetIndex() / panelLengthVector.x ? 0 : 1;
                }
            }
            // 途中
            else
            {
                // XUpdate 
                if (chain[index].GetIndex() % panelLengthVector.x != chain[index - 1].GetIndex() % panelLengthVector.x)
                {
                    // Middle panel, link from previous: a column change gives 2 when this panel is
                    // right of the previous one, else 3.
                    X = chain[index].GetIndex() % panelLengthVector.x > chain[index - 1].GetIndex() % panelLengthVector.x ? 2 : 3;
                }
                // YUpdate 
                else if (chain[index].GetIndex() / panelLengthVector.x != chain[index - 1].GetIndex() / panelLengthVector.x)
                {
                    X = chain[index].GetIndex() / panelLengthVector.x < chain[index - 1].GetIndex() / panelLengthVector.x ? 0 : 1;
                }
                // XUpdate 
                if (chain[index + 1].GetIndex() % panelLengthVector.x != chain[index].GetIndex() % panelLengthVector.x)
                {
                    // Link to the next panel goes into Y with the same column rule as the head.
                    Y = chain[index + 1].GetIndex() % panelLengthVector.x < chain[index].GetIndex() % panelLengthVector.x ? 2 : 3;
                }
                // YUpdate 
                else if (chain[index + 1].GetIndex() / panelLengthVector.x != chain[index].GetIndex() / panelLengthVector.x)
                {
                    // A row change toward the next panel gives Y 0 when the next row is higher,
                    // else 1.
                    Y = chain[index + 1].GetIndex() / panelLengthVector.x > chain[index].GetIndex() / panelLengthVector.x ? 0 : 1;
                }
            }

            // スプライトを変更
            // 先頭
            if (index == 0)
            {
                panelParts = PanelParts.CONNECT_HEAD01;
            }
            // 末尾
            else if (index == chain.Length - 1)
            {
                panelParts = PanelParts.CONNECT_TAIL01;
            }
            // それ以外
            else
            {
                // 直進
                if ((X <= 1 && Y <= 1) || (X > 1 && Y > 1))
                {
                    // Codes 0–1 mean a row link and 2–3 a column link, so both on the same side
                    // means a straight piece and mixed means a curve. For example X=2, Y=3 is
                    // straight and X=1, Y=2 is a curve.
                    panelParts = PanelParts.CONNECT_BODY11_S;
                }
                // カーブ
                else
                {
                    panelParts = PanelParts.CONNECT_BODY01_C;
                }
            }
            // 属性に合わせて色変更
            if (chain[0].m_Kind != chain[index].m_Kind)
            {
                // Every panel takes the head's kind, so PANEL_06 panels in the chain show the
                // head's colour.
                chain[index].SetSprite(chain[0].m_Kind);
            }

            // Only the last two panels get a new shape sprite; earlier panels keep the sprite they
            // already have.
            if (index >= chain.Length - 2)
            {
                chain[index].ChangeSprite(panelParts, X * 10 + Y);
            }
        }
    }

    /// <summary>
    /// パズルリストのクリアー
    /// </summary>
    public void ClearPuzzleList()
    {
        // Destroys the panel objects, empties both lists, stops the shake timer and drops the map
        // array; the point labels are kept.
        if (m_PuzzleList.Count > 0)
        {
            foreach (PuzzleItem iItem in m_PuzzleList)
            {
                Destroy(iItem.gameObject);
            }
        }
        m_PuzzleList.Clear();
        m_PressList.Clear();
        m_ShakeTime = 0;
        m_MapIndex = null;
    }

    /// <summary>
    /// パネルの生成
    /// </summary>
    public void GenerateAll()
    {
        // Rebuilds the board from scratch: one random idle panel per cell, parented to this
        // object.
        ClearPuzzleList();
        // The map array has a fixed length that does not follow PanelLength.
        m_MapIndex = new int[98];
        for (int i = 0; i < GameParameter.PanelLength.x * GameParameter.PanelLength.y; i++)
        {
            PuzzleItem iItem = Instantiate(m_PuzzlePrefab) as PuzzleItem;
            iItem.transform.parent = transform;
            iItem.m_Generator = this;
            // The first panel gets an index equal to the cell count. With a 5x6 board, panels get
            // indexes 30 to 59.
            iItem.SetIndex(m_PuzzleList.Count + (int)(GameParameter.PanelLength.x * GameParameter.PanelLength.y));
            iItem.SetStateStay();
            iItem.SetSpriteRandom();
            m_PuzzleList.Add(iItem);
        }
		// Labels are made only when the dictionary is null, so later calls reuse the same set.
		if (m_PointLabelList==null){
			m_PointLabelList=new Dictionary<int, PointLabel>();
			m_PointLabelList.Clear();
          if (!Property.release) {
			m_PointLabelListList=new List<PointLabel>();
			m_PointLabelListList.Clear();
          }
			for (int i = 0; i < GameParameter.PanelLength.x * GameParameter.PanelLength.y; i++)
			{
				GameObject obj=Instantiate(m_PointLabel) as GameObject;
				// Each label sits at its cell's local position, 20 units toward the camera and 30
				// units up.
				Vector3 pos = GetPuzzleLocalPos(i)+Vector3.back*20+Vector3.up*30;
				obj.transform.parent=transform;
				obj.transform.localPosition=pos;
				m_PointLabelList.Add(i,obj.GetComponent<PointLabel>());
               if (!Property.release) {
					m_PointLabelListList.Add(obj.GetComponent<PointLabel>());
               }
			}
		}
	}

	/// <summary>
	/// 指定した Index の場所を、指定した PuzzleBase に設定したときにローカルでどこになるか表示。
	/// </summary>
	/// <param name="iIndex"></param>
	/// <returns></returns>
	public Vector3 GetPuzzleLocalPos(int iIndex)
	{
		Vector2 iPanelLength = GameParameter.PanelLength;
		Vector2 iPanelSize = GameParameter.PanelSize;
		float iPanelPadding = GameParameter.PanelPadding;
		// Centres the grid on the local origin. With width 5, cell index 7 is column 2: (2 − 2.5 +
		// 0.5) = 0, so x = 0.
		float result_x = (Mathf.Floor(iIndex % iPanelLength.x) - iPanelLength.x * 0.5f + 0.5f) * (iPanelSize.x + iPanelPadding);
		// The row is floor(index / width). With width 5 and height 5, index 7 is row 1: (1 − 2.5 +
		// 0.5) = −1, giving y = −(size.y + padding).
		float result_y = (Mathf.Floor(iIndex / iPanelLength.x) - iPanelLength.y * 0.5f + 0.5f) * (iPanelSize.y + iPanelPadding);
		return new UnityEngine.Vector3(result_x, result_y, 0.0f);
	}

	//インデックス番号取り出し
	private int SideIndex(int index, Side side)
	{
		// Returns the neighbour index on the given side, or -1 at a board edge.
		switch (side)
		{
			case Side.RIGHT:
				// The right edge is found by comparing the column with the literal 6, and the left
				// edge by comparing it with 0.
				if (index % Mathf.RoundToInt(GameParameter.PanelLength.x) == 6)
				{
					return -1;
				}
				return index + 1;
			case Side.LEFT:
				if (index % Mathf.RoundToInt(GameParameter.PanelLength.x) == 0)
				{
					return -1;
				}
				return index - 1;
			case Side.UP:
				// Up and down step by the literal 7 and test the row with PanelLength.y.
				if (index / Mathf.RoundToInt(GameParameter.PanelLength.y) == Mathf.RoundToInt(GameParameter.PanelLength.y) - 1)
				{
					return -1;
				}
				return index + 7;
			case Side.DOWN:
				if (index / Mathf.RoundToInt(GameParameter.PanelLength.y) == 0)
				{
					return -1;
				}
				return index - 7;
			default:
				return -1;
		}
	}

    //	リリースを処理を行います
    public void ReleaseToDestroy()
    {
        // Chains shorter than PuzzleDestroyCountMin are dropped: panels go back to idle and their
        // neighbours' colliders are reset.
        if (m_PressList.Count < GameParameter.PuzzleDestroyCountMin)
        {
            foreach (var item in m_PressList)
            {
                item.SetStateStay();
                SideBlockScaleReset(item);
            }
            m_PressList.Clear();
            return; // 消してはいけない。
        }
      
        // 得点を獲得する。
        int panelCountMax = m_PressList.Count - 1;
        // The score table is indexed by chain length minus one and clamped to its last entry. If
        // ScoreTable[3] were 50, a 4-panel chain would show 200 on its last panel.
        if (panelCountMax >= GameParameter.ScoreTable.Length)
        {
            panelCountMax = GameParameter.ScoreTable.Length-1;
        }
        int add_point = GameParameter.ScoreTable[panelCountMax];
        m_PressList[m_PressList.Count - 1].SetPointMove(add_point * m_PressList.Count);
		
        // Clearを呼ぶ前にListを元に演出を選ぶ
        PuzzleKind kind = m_PressList[0].m_Kind;
        
        //つなぎエフェクト
        if (OnReleaseChain != null)
        {
            // Subscribers get the live press list, which is cleared at the end of this method.
            OnReleaseChain(m_PressList);
        }
        // toggleBombを１つ出す処理接続開始
        int headKeepIndex = m_PressList.Count >= 0 ? m_PressList[0].GetIndex() : -1;

        // Both line flags start true for a long enough chain, and the loop below clears them when
        // a panel leaves the head's row or column.
        bool toggleHorizonBomb = m_PressList.Count >= GameParameter.ChangeBombCountMin;
        bool toggleVerticalBomb = m_PressList.Count >= GameParameter.ChangeBombCountMin;

        bool toggleSquareBomb = false;
        bool toggleGreaterThan5 = false;
        PuzzleKind bombKind = PuzzleKind.NONE;
        int squareLength = 0;
        List<int> squareBlockIndexes = new List<int>();
        squareBlockIndexes.Clear();
        // A long chain headed by PANEL_06 makes an egg whose kind is FirstPanelKind offset from
        // PANEL_EGG01.
        if(m_PressList.Count >= GameParameter.ChangeBombCountMin && m_PressList[0].m_Kind == PuzzleKind.PANEL_06)
        {
            toggleGreaterThan5 = true;
            bombKind = (PuzzleKind)((int)FirstPanelKind + (int)PuzzleKind.PANEL_EGG01);
        }

        for (int i = GameParameter.PuzzleDestroyCountMin/2; i < GameParameter.PanelLength.x; i++)
        {
            if (m_PressList.Count<Mathf.Pow(i, 2))
            {
                break;
            }
            if (m_PressList.Count == Mathf.Pow(i, 2))
            {
                toggleSquareBomb = true;
                squareLength = i;
                break;
            }
        }
        if (toggleSquareBomb)
        {
            foreach (var item in m_PressList)
            {
                squareBlockIndexes.Add(item.GetIndex());
            }
        }
        foreach (var item in m_PressList)
        {
            if (headKeepIndex != item.GetIndex())
            {
                if (toggleHorizonBomb)
                {
                    // Row test: integer part of index divided by the width, compared with the
                    // head's row.
                    if ((int)(headKeepIndex / GameParameter.PanelLength.x) != (int)(item.GetIndex() / GameParameter.PanelLength.x))
                    {
                        toggleHorizonBomb = false;
                    }
                }
                if (toggleVerticalBomb)
                {
                    // Column test: index modulo the width, compared with the head's column.
                    if ((int)(headKeepIndex % GameParameter.PanelLength.x) != (int)(item.GetIndex() % GameParameter.PanelLength.x))
                    {
                        toggleVerticalBomb = false;
                    }
                }
            }
        }
        // For a chain of at least ChangeBombCountMin, the last panel stays on the board to become
        // the bomb, and all others are scored and released.
        foreach (var item in m_PressList)
        {
            // ボムにするパネルを抽出
            if (m_PressList.Count >= GameParameter.ChangeBombCountMin && item.Equals(m_PressList[m_PressList.Count - 1]))
            {
                item.SetStateStay();
            }
            else
            {
                item.SetSwitchScore(add_point);
                item.SetStateRelease();
            }
        }
        if (squareBlockIndexes.Count <= 0 || toggleHorizonBomb || toggleVerticalBomb)
        {
            toggleSquareBomb = false;
        }
        if (toggleSquareBomb)
        {
            squareBlockIndexes.Sort();
            int[] squareIndexs = squareBlockIndexes.ToArray();
            // 基のIndex
            int oriIndex = squareIndexs[0];
            for (int i = 1; i < squareBlockIndexes.Count; i++)
            {
                if (squareIndexs[i] != oriIndex + (i % squareLength) + ((i / squareLength) * GameParameter.PanelLength.x))
                {
                    toggleSquareBomb = false;
                    break;
                }
            }
        }
        if (m_PressList.Count >= GameParameter.ChangeBombCountMin)
        {
            // If the chain is neither an egg nor a single row or column, it becomes a square bomb.
            if (!toggleGreaterThan5)
            {
                if (toggleHorizonBomb)
                {
                    bombKind = PuzzleKind.PANEL_BOMB_HORIZON;
                }
                else if (toggleVerticalBomb)
                {
                    bombKind = PuzzleKind.PANEL_BOMB_VERTICAL;
                }
                else
                {
                    bombKind = PuzzleKind.PANEL_BOMB_SQUARE;
                }
            }

            // すでにボムパネルだったら形態変化前にエフェクトを流す
            if (m_PressList[m_PressList.Count - 1].IsBombPanel(bombKind) ||
                m_PressList[m_PressList.Count - 1].IsEggPanel(bombKind))
            {
                // A panel that is already a bomb or egg changes after a 0.3 second delay, so its
                // current effect can play first.
                m_PressList[m_PressList.Count - 1].SetNextSprite(bombKind, 0.3f);
            }
            else
            {
                m_PressList[m_PressList.Count - 1].SetSprite(bombKind);
            }
            // Egg, bomb and plain clears each play their own sound effect.
            if (toggleGreaterThan5)
            {
                App.Sound.PlaySE("CKN_CK");
            }
            else
            {
                App.Sound.PlaySE("BOMB");
            }
        }
        else
        {
            App.Sound.PlaySE("PON");
        }
        // toggleBombを１つ出す処理接続終了
        m_PressList.Clear();
    }

    /// <summary>
    /// リリースパーティクルの呼び出し
    /// </summary>
    public void CallParticlePress(Vector3 iPos, PuzzleKind iKind = PuzzleKind.NONE)
    {
        // Spawns the release particle at the position; only normal panel kinds are coloured.
        GameObject particle = Instantiate(m_ReleaseParticlePrefab, iPos, Quaternion.identity) as GameObject;
        // 通常パネルは属性の色を付ける
        if (iKind.ToString().StartsWith("PANEL_0"))
        {
            // The number after "PANEL_" indexes ParticleColors; PANEL_06 reads ParticleColors[6],
            // so the array needs an entry for each such kind.
            int colorIndex = int.Parse(iKind.ToString().Replace("PANEL_", string.Empty));
            particle.GetComponent<ReleaseSmokeParticle>().SetColor(ParticleColors[colorIndex]);
        }
    }
    /// <summary>
    /// リリースパーティクルの呼び出し
    /// </summary>
    public void CallParticleBomb(Vector3 iPos)
    {
        // Spawns the bomb particle prefab with no rotation.
        Instantiate(m_BombParticlePrefab, iPos, Quaternion.identity);
    }
    /// <summary>
    /// リリースパーティクルの呼び出し
    /// </summary>
    public void CallParticleBlack(Vector3 iPos)
    {
        // Spawns the black particle prefab with no rotation.
        Instantiate(m_BlackParticlePrefab, iPos, Quaternion.identity);
    }


    /// <summary>
    /// バイブ許可状態
    /// </summary>
    public void SetVibeMode()
	{
		// Only switches vibration on; nothing here switches it off.
		if (IsVibe) return;
		IsVibe = true;
	}

	/// <summary>
	/// シェイクを有効にする
	/// </summary>
	public void InvokeShake()
	{
		// The base position is captured only when no shake is running, so a shake added mid-shake
		// does not record an offset position.
		if (m_ShakeTime <= 0.0f)
		{
			m_BaseLocalPos = transform.localPosition;
		}
		// Each call adds a quarter second, so repeated calls lengthen the shake and raise its
		// amplitude.
		m_ShakeTime += 0.25f;
	}

	/// <summary>
	/// シェイクの監視処理
	/// </summary>
	public void ExecShake()
	{
		if (m_ShakeTime <= 0.0f) return;

		// Restoring the base position first keeps offsets from piling up across frames.
		transform.localPosition = m_BaseLocalPos;
		m_ShakeTime -= Time.deltaTime;

		// When time runs out the transform stays at the base position.
		if (m_ShakeTime <= 0.0f) return;

		// Offsets take a random sign with size equal to the time left, horizontally, and half that
		// vertically. With 0.2 left, x moves ±0.2 and y ±0.1.
		transform.localPosition += Vector3.right * (UnityEngine.Random.Range(0, 2) * 2 - 1) * m_ShakeTime;
		transform.localPosition += Vector3.up * (UnityEngine.Random.Range(0, 2) * 2 - 1) * m_ShakeTime / 2.0f;
	}


	public PuzzleItem ChangeToObstacle()
	{
		// Uses the same filter as the timed PANEL_06 event: idle, normal, non-obstacle panels
		// outside the current drag.
		var candidates = m_PuzzleList.ToArray().Where(item => item.m_State == PuzzleState.STAY &&
			item.IsNormalPanel(item.m_Kind) && !item.IsObstaclePanel(item.m_Kind) && !m_PressList.Contains(item));
		if (candidates.Count() > 0)
		{
			var n = UnityEngine.Random.Range(0, candidates.Count());
			var item = candidates.ElementAt(n);
			// Returns the chosen panel, or null when no panel qualifies.
			item.SetObstacleTarget();
			return item;
		}
		return null;
	}

	public void SetColorCount1()
	{
		// Each SetColorCount method sets the global panel kind count to a fixed value.
		GameParameter.PanelKindLength = 1;
	}

	public void SetColorCount2()
	{
		GameParameter.PanelKindLength = 2;
	}

	public void SetColorCount3()
	{
		GameParameter.PanelKindLength = 3;
	}

	public void SetColorCount4()
	{
		GameParameter.PanelKindLength = 4;
	}

	public void SetColorCount5()
	{
		GameParameter.PanelKindLength = 5;
	}
	public void SetColorCount6()
	{
		GameParameter.PanelKindLength = 6;
	}


    public void SetMapIndex(int index, bool taken)
    {
        // Taken cells are marked GROUND and free cells NONE.
        if (taken)
        {
            m_MapIndex[index] = (int)PuzzleMapState.GROUND;
        }
        else
        {
            m_MapIndex[index] = (int)PuzzleMapState.NONE;
        }        

    }


    /// <summary>
    /// Returns the raw PuzzleMapState value stored for the cell.
    /// </summary>
    public int GetMapIndex(int index)
    {
        return m_MapIndex[index];
    }

	public delegate void ReleaseChainEvent(List<PuzzleItem> items);
	/// <summary>
	/// Called from ReleaseToDestroy with the chain before it is scored, released and cleared.
	/// </summary>
	public ReleaseChainEvent OnReleaseChain;

	/// <summary>
	/// 隣接方向
	/// </summary>
	private enum Side
	{
		//! 左側
		LEFT,
		//! 右側
		RIGHT,
		//! 上側
		UP,
		//! 下側
		DOWN
	}

	/// <summary>
	/// Indexed by the number in a normal panel kind's name; see CallParticlePress.
	/// </summary>
	public Color[] ParticleColors;
}
