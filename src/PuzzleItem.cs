/*
 * Drives one piece of a grid-based matching puzzle: it places the piece in a cell, picks its
 * sprite, atlas and rotation from its kind and trace part, and runs a small per-frame state
 * machine (stay, move, press, release, death) through the UpdateState delegate. The owning
 * PuzzleGenerator supplies layout, the occupancy map, the shared press list, atlases, particles
 * and the pause and vibrate flags. Touch handlers add neighbouring pieces of a matching kind to
 * the press list, and bomb and egg pieces schedule SetStateDeath on other pieces by timer. A
 * cleared piece is not destroyed: DestroyToUp moves it above the grid with a new sprite and lets
 * it fall back into place.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;

public class PuzzleItem : MonoBehaviour
{
    public PuzzleGenerator m_Generator;
    /// <summary>
    /// Cell number in row-major order: row is m_Index / PanelLength.x and column is m_Index %
    /// PanelLength.x. Row 0 is the bottom, since ExecStateStay looks at m_Index - width for the
    /// cell underneath.
    /// </summary>
    private int m_Index;

    public PuzzleState m_State;
    public PuzzleKind m_Kind;
    /// <summary>
    /// Kind waiting to be applied. While it is not NONE, SetSprite uses it instead of its argument
    /// and then clears it.
    /// </summary>
    public PuzzleKind m_KindNext;
    public PanelParts m_LastPart;
    /// <summary>
    /// Kept together with m_LastPart so that SetStateRelease can redraw a released head in the same
    /// direction.
    /// </summary>
    public int m_LastDirection;
    public exSprite[] m_BaseSprites;
    public GameObject m_PanelParent;
    public exSprite m_TargetCursor;

    public delegate void DestroyItemEvent(PuzzleItem item);
    public DestroyItemEvent OnDestroyItem;

    public delegate void ReleaseBombItemEvent(System.Collections.Generic.List<PuzzleItem> items);
    public ReleaseBombItemEvent OnReleaseBombItem;

    public delegate void ReleaseEggItemEvent(System.Collections.Generic.List<PuzzleItem> items);
    public ReleaseEggItemEvent OnReleaseEggItem;

    private PuzzleItem m_Instance = null;
    private exSprite m_NormalSprite;
    private GameObject m_ConEffObj;
    private Vector3 m_StPos;
    private Vector3 m_EdPos;
    private float m_MoveTime;
    private float m_MoveTimePlus;
    private EX2D_Button m_ButtonEx;
    /// <summary>
    /// Blocks a second explosion of the same bomb, including the one its own scheduled death
    /// triggers. ChangeSprite clears it.
    /// </summary>
    private bool m_Exploded = false;
    /// <summary>
    /// Score passed to DestroyToUp when a released (traced) piece is recycled in BootDestroy.
    /// </summary>
    private int m_SwitchScore;
    /// <summary>
    /// Multiplier for blast scoring. InvokeDeath sets it to the blast's rate + 1, so a bomb caught
    /// in a blast explodes for more points, and SetStateStay resets it to 1.
    /// </summary>
    private int m_BombRate;
    private float m_ColliderSize = 0.165f;

    /// <summary>
    /// Seconds spent as an obstacle while in STAY. After 5 the piece goes back to
    /// m_ObstaclePrevKind.
    /// </summary>
    private float m_ObstacleTime;
    private PuzzleKind m_ObstaclePrevKind;

    public delegate void ExecEvent();
    /// <summary>
    /// Current state's per-frame handler. A null value means the piece does nothing in Update, as
    /// after a press or a finished release.
    /// </summary>
    private ExecEvent UpdateState;

    void Start()
    {
        // The panel animations are started from PlayAnimation and PlayMovedAnim, so nothing should
        // play on spawn.
        animation.playAutomatically = false;

        if (m_Instance == null) { m_Instance = this; }
        if (m_ButtonEx == null)
        {
            EX2D_Button button = gameObject.GetComponent<EX2D_Button>();
            if (button != null)
            {
                // Button presses go to GameController's target object, not to this component.
                button.CallBackClass = GameController.ButtonTargetObject;
                m_ButtonEx = button;
            }
        }

        m_ConEffObj = null;
        transform.localPosition = m_Generator.GetPuzzleLocalPos(m_Index);
        // Instantiated copies get a "(Clone)" suffix, and SetSprite later renames the object by
        // kind anyway.
        name = name.Replace("(Clone)", string.Empty);
        m_KindNext = PuzzleKind.NONE;
    }

    void Update()
    {
        // While the generator is paused, no state handler runs, so falls, countdowns and death
        // shrinks freeze mid-way.
        if (m_Generator.IsPause) { return; }

        if (UpdateState != null)
        {
            UpdateState();
        }
    }

    /// <summary>
    /// 配置場所の設定.
    /// </summary>
    /// <param name="iIndex">配置場所</param>
    public void SetIndex(int iIndex)
    {
        m_Index = iIndex;
        // Marks the new cell occupied. Callers that move a piece free the old cell with
        // SetMapIndex(..., false) before calling this.
        m_Generator.SetMapIndex(m_Index, true);

        if (m_NormalSprite != null)
        {
            var len = GameParameter.PanelLength;
            // Adds a depth offset so that lower indices sit further back. For example, in a 6 by 5
            // grid (30 cells) index 4 adds (30 - 4) * 0.1 = 2.6 along Vector3.back. It adds to the
            // current position rather than setting it.
            m_NormalSprite.transform.localPosition += Vector3.back * ((int)(len.x * len.y) - iIndex) * 0.1f;
        }
    }

    /// <summary>
    /// 配置場所の取得.
    /// </summary>
    /// <returns></returns>
    public int GetIndex()
    {
        return m_Index;
    }

    /// <summary>
    /// 表示をランダムに設定する.
    /// </summary>
    public void SetSpriteRandom()
    {
        // Picks from the first PanelKindLength kinds only, so random refills are plain colours,
        // never bombs, eggs or obstacles. The pending kind is cleared first so SetSprite cannot
        // replace the random pick.
        var kind = (PuzzleKind)(UnityEngine.Random.Range(0, GameParameter.PanelKindLength));
        m_KindNext = PuzzleKind.NONE;
        SetSprite(kind);
    }

    /// <summary>
    /// Delayed form used by SetNextSprite. When it fires, SetSprite still prefers m_KindNext if
    /// nothing has consumed it yet.
    /// </summary>
    public IEnumerator SetSprite(PuzzleKind iKind, float iDelay)
    {
        yield return new WaitForSeconds(iDelay);
        SetSprite(iKind);
    }

    /// <summary>
    /// Marks the piece as an obstacle target and remembers its colour. Only a piece in this
    /// PANEL_OBSTACLE_TARGET kind will later accept SetSprite(PANEL_OBSTACLE). ExecStateStay
    /// reverts it to m_ObstaclePrevKind after 5 seconds.
    /// </summary>
    public void SetObstacleTarget()
    {
        m_ObstacleTime = 0;
        m_ObstaclePrevKind = m_Kind;
        m_TargetCursor.transform.localScale = new Vector3(GameParameter.PuzzleSpriteSize.x, GameParameter.PuzzleSpriteSize.y, 1);
        m_TargetCursor.gameObject.SetActive(true);
        m_Kind = PuzzleKind.PANEL_OBSTACLE_TARGET;
    }

    /// <summary>
    /// 画像の設定.
    /// </summary>
    /// <param name="iKind">色の種類</param>
    public void SetSprite(PuzzleKind iKind)
    {
        // A pending kind set by SetNextSprite overrides whatever the caller passed, and it is used
        // only once.
        if (m_KindNext != PuzzleKind.NONE)
        {
            iKind = m_KindNext;
            m_KindNext = PuzzleKind.NONE;
        }

        // An obstacle can only replace a piece that SetObstacleTarget has marked. Otherwise the
        // request is dropped and the piece is left unchanged.
        if (iKind == PuzzleKind.PANEL_OBSTACLE && m_Kind != PuzzleKind.PANEL_OBSTACLE_TARGET)
        {
            return;
        }

        if (iKind == PuzzleKind.PANEL_OBSTACLE)
        {
            m_Generator.CallParticleBlack(transform.position + Vector3.back);
        }

        m_Kind = iKind;
        if (m_NormalSprite == null)
        {
            // The display sprite is created on first use from the first base sprite and parented
            // to m_PanelParent. ChangeSprite later rotates that parent to orient the part.
            m_NormalSprite = Instantiate(m_BaseSprites[0]) as exSprite;
            m_NormalSprite.transform.parent = m_PanelParent.transform;
            m_NormalSprite.transform.localPosition = Vector3.zero;
            m_NormalSprite.transform.localScale = new Vector3(GameParameter.PuzzleSpriteSize.x, GameParameter.PuzzleSpriteSize.y, 1);
        }
        
        //オブジェクトがあるときだけ通す
        if (m_NormalSprite != null)
        {
            ChangeSprite(PanelParts.DEFAULT_HEAD, 0);
            AttachConEff();
            PlayAnimation();
        }

        // Restores full size, because ExecStateDeath shrinks the piece to zero before it is
        // recycled.
        transform.localScale = new Vector3(360.0f, 360.0f, 1.0f);
        transform.name = "PuzzleItem";

        if (IsBombPanel(m_Kind))
        {
            transform.name += "_Bomb";
        }
        else if (IsEggPanel(m_Kind))
        {
            transform.name += "_Egg";
        }

        // Bomb, egg and PANEL_06 pieces go on the GameUI layer, and every other kind goes on the
        // Puzzle layer.
        if (IsNormalPanel(m_Kind))
        {
            gameObject.layer = LayerMask.NameToLayer("Puzzle");
        }
        else
        {
            gameObject.layer = LayerMask.NameToLayer("GameUI");
        }

        if (m_ButtonEx != null)
        {
            // Only bombs and eggs respond as buttons. Ordinary pieces are handled through press
            // and drag instead.
            m_ButtonEx.ButtonEnable = IsBombPanel(m_Kind) || IsEggPanel(m_Kind);
        }

        m_TargetCursor.gameObject.SetActive(false);
    }

    public void SetNextSprite(PuzzleKind iKind, float iDelay)
    {
        // Stores the kind first, so both the delayed SetSprite and a BootDestroy that runs earlier
        // will pick it up.
        m_KindNext = iKind;
        StartCoroutine(SetSprite(m_KindNext, iDelay));
    }

    /// <summary>
    /// 部位の画像を変更する.
    /// </summary>
    /// <param name="iPart">部位</param>
    /// <param name="iDirection">部位の向き</param>
	public void ChangeSprite(PanelParts iPart, int iDirection)
    {
        exAtlas atlas;
        // Idle heads and all bomb and egg pieces come from StayAtlas, and trace body or tail parts
        // come from ChainAtlas.
        if (iPart == PanelParts.DEFAULT_HEAD || IsBombPanel(m_Kind) || IsEggPanel(m_Kind))
        {
            atlas = m_Generator.StayAtlas;
        }
        else
        {
            atlas = m_Generator.ChainAtlas;
        }
        m_NormalSprite.SetSprite(atlas, atlas.GetIndexByName(GetPanelName(m_Kind, iPart)), false);

        m_LastPart = iPart;
        m_LastDirection = iDirection;
        // Any sprite change re-arms the bomb, so a recycled piece that becomes a bomb again can
        // explode.
        m_Exploded = false;

        //モデルのローテーション
        Vector3 rotation = Vector3.zero;

        //スプライトのスケール
        Vector3 spriteScale = new Vector3(GameParameter.PuzzleSpriteSize.x, GameParameter.PuzzleSpriteSize.y, 1);

        switch (iPart)
        {
            case PanelParts.DEFAULT_HEAD:
                break;

            case PanelParts.CONNECT_HEAD01:
            case PanelParts.CONNECT_TAIL01:
            case PanelParts.CONNECT_BODY11_S:
            case PanelParts.CONNECT_HEAD21:
                // For these straight parts, a direction ending in 2 turns -90 degrees and one
                // ending in 3 turns +90. 10, 20 and 30 turn 180, while 0 and the values ending in
                // 1 keep the default. Directions not listed leave the default rotation.
                switch (iDirection)
                {
                    // ↓
                    case 0:
                        break;
                    // ↑
                    case 1:
                        break;
                    // ←
                    case 2:
                        rotation.z = -90;
                        break;
                    // →
                    case 3:
                        rotation.z = 90;
                        break;
                    // ↓
                    case 10:
                        rotation.z = 180;
                        break;
                    // ↑
                    case 11:
                        break;
                    // ←
                    case 12:
                        rotation.z = -90;
                        break;
                    // →
                    case 13:
                        rotation.z = 90;
                        break;
                    // ↓
                    case 20:
                        rotation.z = 180;
                        break;
                    // ↑
                    case 21:
                        break;
                    // ←
                    case 22:
                        rotation.z = -90;
                        break;
                    // →
                    case 23:
                        rotation.z = 90;
                        break;
                    // ↓
                    case 30:
                        rotation.z = 180;
                        break;
                    // ↑
                    case 31:
                        break;
                    // ←
                    case 32:
                        rotation.z = -90;
                        break;
                    // →
                    case 33:
                        rotation.z = 90;
                        break;
                    default:
                        break;
                }
                break;

            case PanelParts.CONNECT_BODY01_C:
                // Corner pieces are oriented by mirroring (a negative X or Y scale) or by
                // rotation, depending on the direction code. Codes not given a transform use the
                // sprite as drawn.
                switch (iDirection)
                {
                    // ↓ ←
                    case 0:
                        break;
                    // ↑ →
                    case 1:
                        break;
                    // ↑ ←
                    case 2:
                        spriteScale.x *= -1;
                        break;
                    // ↓ →
                    case 3:
                        break;
                    // ↓ →
                    case 10:
                        break;
                    // ↑ ←
                    case 11:
                        break;
                    // ↑ →
                    case 12:
                        rotation.z = 180;
                        break;
                    // ↓ ←
                    case 13:
                        spriteScale.y *= -1;
                        break;
                    // ↑ ←
                    case 20:
                        spriteScale.x *= -1;
                        break;
                    // ↓ →
                    case 21:
                        rotation.z = 180;
                        break;
                    // ↓ ←
                    case 22:
                        break;
                    // ↑ →
                    case 23:
                        break;
                    // ↑ →
                    case 30:
                        break;
                    // ↓ ←
                    case 31:
                        rotation.z = -90;
                        break;
                    // ↑ ←
                    case 32:
                        break;
                    // ↓ →
                    case 33:
                        break;
                    default:
                        break;
                }
                break;
        }


        // A running animation would overwrite the transforms set below, so it is stopped and the
        // panel parent's scale is reset first.
        if (animation != null && animation.isPlaying)
        {
            animation.Stop();
            m_PanelParent.transform.localScale = Vector3.one;
        }
        // Rotation goes on the parent, which is m_PanelParent as set up in SetSprite. The sprite's
        // own transform carries only the mirror scale and is re-centred.
        m_NormalSprite.transform.parent.transform.localRotation = Quaternion.Euler(rotation);
        m_NormalSprite.transform.localRotation = Quaternion.identity;
        m_NormalSprite.transform.localScale = spriteScale;
        m_NormalSprite.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// パネル名の取得.
    /// </summary>
    /// <param name="iKind">パネルの色の種類.</param>
    /// <param name="iPart">パネルの部位.</param>
    /// <returns>アトラスに保存された名前.</returns>
	public string GetPanelName(PuzzleKind iKind, PanelParts iPart)
    {
        string texname = GameParameter.PanelTexNameHead;
    
        // Bomb kinds use fixed names with no part suffix, eggs use their base colour with "_00",
        // and obstacles use "_g_00". Every other kind, PANEL_06 included, joins the head, kind
        // name and part name with underscores.
        if (iKind == PuzzleKind.PANEL_BOMB_SQUARE)
        {
            texname = "game_panel_bom";
        }
        else if (iKind == PuzzleKind.PANEL_BOMB_HORIZON)
        {
            texname = "game_panel_bom_x";
        }
        else if (iKind == PuzzleKind.PANEL_BOMB_VERTICAL)
        {
            texname = "game_panel_bom_y";
        }
        else if (iKind == PuzzleKind.PANEL_06)
        {
            texname = texname + "_" + GetKindName(PuzzleKind.PANEL_06) + "_" + GetPartName(iPart);
        }
        else if (IsEggPanel(iKind))
        {
            // Egg kinds map to colours by offset from PANEL_EGG01. For example, the third egg kind
            // gives colour index 2, so the name is head + "_" + PanelTexNameKinds[2] + "_00".
            texname = texname + "_" + GetKindName((PuzzleKind)((int)iKind - (int)PuzzleKind.PANEL_EGG01)) + "_00";
        }
        else if (IsObstaclePanel(iKind))
        {
            texname += "_g_00";
        }
        else
        {
            texname = texname + "_" + GetKindName(iKind) + "_" + GetPartName(iPart);
        }

        return texname;
    }

    public string GetKindName(PuzzleKind iKind)
    {
        // Indexes by the enum's integer value, so it only works for kinds that have an entry in
        // PanelTexNameKinds.
        return GameParameter.PanelTexNameKinds[(int)iKind];
    }

    public string GetPartName(PanelParts iPart)
    {
        return GameParameter.GetPanelTexNameParts(iPart);
    }

    public void AttachConEff()
    {
        // Any previous effect is removed first, so a piece that turns from bomb to plain colour
        // loses its effect.
        if (m_ConEffObj != null)
        {
            Destroy(m_ConEffObj);
            m_ConEffObj = null;
        }

        if (IsBombPanel(m_Kind))
        {
            // The effect is parented to the sprite so it follows the sprite's position, rotation
            // and mirroring.
            GameObject obj = Instantiate(m_Generator.m_BombConEffPrefab) as GameObject;

            if (obj != null)
            {
                obj.transform.parent = m_NormalSprite.transform;
                obj.transform.localPosition = Vector3.zero;
                obj.transform.localRotation = Quaternion.identity;
                obj.transform.localScale = Vector3.one;
                m_ConEffObj = obj;
            }
        }
        else if (IsEggPanel(m_Kind) && m_Generator.m_EggConEffPrefab != null)
        {
            GameObject obj = Instantiate(m_Generator.m_EggConEffPrefab) as GameObject;

            if (obj != null)
            {
                obj.transform.parent = m_NormalSprite.transform;
                obj.transform.localPosition = Vector3.zero;
                obj.transform.localRotation = Quaternion.identity;
                obj.transform.localScale = Vector3.one;
                m_ConEffObj = obj;
            }
        }
    }

    public void PlayAnimation()
    {
        if (m_Kind == PuzzleKind.PANEL_BOMB_SQUARE)
        {
            animation.Play("PanelBombIdleS");
        }
        else if (m_Kind == PuzzleKind.PANEL_BOMB_HORIZON)
        {
            animation.Play("PanelBombIdleX");
        }
        else if (m_Kind == PuzzleKind.PANEL_BOMB_VERTICAL)
        {
            animation.Play("PanelBombIdleY");
        }
        else
        {
            animation.Play("PanelAppear");
        }
    }

    /// <summary>
    /// Stretches the collider on one axis by SideBlockColliderScale and pulls it forward:
    /// horizontal true stretches Y, and false stretches X.
    /// </summary>
    public void ColliderScaleUp(bool horizontal)
    {
        BoxCollider box = (BoxCollider)collider;
        box.center = Vector3.back;
        box.size = new Vector3(horizontal ? m_ColliderSize : m_ColliderSize * GameParameter.SideBlockColliderScale, horizontal ? m_ColliderSize * GameParameter.SideBlockColliderScale : m_ColliderSize, 1);
    }

    /// <summary>
    /// Pressed pieces push their collider back along Z at normal size, which keeps the current
    /// trace's pieces behind the ones still to be reached.
    /// </summary>
    public void ColliderBack()
    {
        BoxCollider box = (BoxCollider)collider;
        box.size = new Vector3(m_ColliderSize, m_ColliderSize, 1);
        box.center = Vector3.forward;
    }

    public void ColliderReset()
    {
        BoxCollider box = (BoxCollider)collider;
        box.size = new Vector3(m_ColliderSize, m_ColliderSize, 1);
        box.center = Vector3.zero;
    }

    #region EVENT

    /// <summary>
    /// ピースを押した時の動作.
    /// </summary>
    public void OnPressItem()
    {
        // A trace can only start when the shared press list is empty, and only from a non-bomb,
        // non-egg piece that is resting in STAY.
        if (m_Generator.m_PressList.Count > 0)
        {
            return;
        }
        
        if (IsBombPanel(m_Kind) || IsEggPanel(m_Kind))
        {
            return;
        }

        if (m_State != PuzzleState.STAY)
        {
            return;
        }

        PlayMovedAnim();

        SetStatePress();
    }

    /// <summary>
    /// ドラッグしている時にピースにマウスカーソルがあるとき.
    /// </summary>
    public bool OnMouseOverItem()
    {
        // Only pieces not yet pressed can extend an active trace, and bomb, egg and obstacle
        // pieces are never added.
        if (m_Generator.m_PressList.Count <= 0)
        {
            return false;
        }

        if (m_State == PuzzleState.PRESS)
        {
            return false;
        }

        if (IsBombPanel(m_Kind))
        {
            return false;
        }
        if (IsEggPanel(m_Kind))
        {
            return false;
        }
        if (IsObstaclePanel(m_Kind))
        {
            return false;
        }

        var pressTopItem = m_Generator.m_PressList[0];
        var pressLastItem = m_Generator.m_PressList[m_Generator.m_PressList.Count - 1];
        var size = GameParameter.PanelLength;

        // PANEL_06 acts as a wildcard. If the trace began with it, the first ordinary colour added
        // (below PanelKindLength) fixes FirstPanelKind and later pieces must match that colour.
        // Otherwise a piece must match the first pressed piece, and PANEL_06 itself always passes.
        if (m_Kind != PuzzleKind.PANEL_06)
        {
            if (pressTopItem.m_Kind == PuzzleKind.PANEL_06)
            {
                if (m_Generator.FirstPanelKind == PuzzleKind.NONE && m_Kind < (PuzzleKind)GameParameter.PanelKindLength)
                {
                    m_Generator.FirstPanelKind = m_Kind;
                }
                if (m_Generator.FirstPanelKind != PuzzleKind.NONE && m_Generator.FirstPanelKind != m_Kind)
                {
                    return false;
                }
            }
            else
            if (pressTopItem.m_Kind != m_Kind && m_Kind != PuzzleKind.PANEL_06)
            {
                return false;
            }
        }

        // Adjacency test against the most recent piece. Same row and column differing by one, or
        // same column and index differing by one row width. For example, at width 6 with last
        // index 8, indices 7, 9, 2 and 14 pass and 15 does not.
        int LastIndex = (int)(pressLastItem.m_Index % size.x);
        bool SetFlag = false;

        //最新のパネルの右・左をタッチ
        if ((int)(pressLastItem.m_Index / size.x) == (int)(m_Index / size.x))
        {
            if (LastIndex + 1 == (int)(m_Index % size.x) && LastIndex + 1 < size.x * size.y)
            {
                SetFlag = true;
            }

            if (LastIndex - 1 == (int)(m_Index % size.x) && LastIndex - 1 >= 0)
            {
                SetFlag = true;
            }
        }

        //最新パネルの上・下をタッチ
        if ((int)(pressLastItem.m_Index % size.x) == (int)(m_Index % size.x))
        {
            if (pressLastItem.m_Index + size.x == m_Index && pressLastItem.m_Index + size.x < size.x * size.y)
            {
                SetFlag = true;
            }

            if (pressLastItem.m_Index - size.x == m_Index && pressLastItem.m_Index - size.x >= 0)
            {
                SetFlag = true;
            }
        }

        if (!SetFlag)
        {
            return false;
        }

        SetStatePress();

        if (m_Generator.m_PressList[0].m_Kind == PuzzleKind.PANEL_06)
        {
            // A trace that started with PANEL_06 plays one fixed sound on each step.
            App.Sound.PlaySE("CKN_CO");
        }
        else
        {
            // The previous step sound is stopped so that only one plays. The new one is numbered
            // by trace length and capped at 10, so length 3 plays "PANEL03" and length 12 plays
            // "PANEL10".
            if (m_Generator.TraceSEHandle != 0)
            {
                App.Sound.StopSE(m_Generator.TraceSEHandle);
            }
            int cnt = m_Generator.m_PressList.Count;
            m_Generator.TraceSEHandle = App.Sound.PlaySE("PANEL" + string.Format("{0:D2}", cnt < 10 ? cnt : 10));
        }

        return true;
    }

    /// <summary>
    /// ドラッグが終了した時の動作.
    /// </summary>
    public void OnReleaseItem()
    {
        // Ending a drag is handled by the generator, which works on the whole press list rather
        // than just this piece.
        m_Generator.ReleaseToDestroy();

        // The log line is only written when Property.release is false.
        if (!Property.release)
        {
            Debug.Log("Release!");
        }
    }

    public void OnTouchBombItem()
    {
        m_BombRate = 1;
        OnTouchBombItem(m_BombRate);
    }

    public void OnTouchBombItem(int iBombRate)
    {
        if (!IsBombPanel(m_Kind))
        {
            return;
        }

        // Stops this bomb from going off twice. The same bomb's own scheduled death calls this
        // again, and this check ends that call.
        if (m_Exploded) { return; }

        m_Exploded = true;
        m_Generator.InvokeShake();

        // Square-blast offsets: itself, left and right, and the rows above and below at -8 to -6
        // and 6 to 8.
        int[] BombIndex = { 0, 1, -6, -7, -8, -1, 6, 7, 8 };
        int cnt = 0;
        var size = GameParameter.PanelLength;
        m_BombRate = iBombRate;
        // Each hit piece is worth ScoreTable[0] times the rate, and the total for all hits is
        // shown on this piece's point label.
        int score = GameParameter.ScoreTable[0] * m_BombRate;

        var bombItems = new System.Collections.Generic.List<PuzzleItem>();
        foreach (PuzzleItem item in m_Generator.m_PuzzleList)
        {
            if (m_Kind == PuzzleKind.PANEL_BOMB_HORIZON)
            {
                // A horizontal bomb hits every piece in its row, itself included, each delayed by
                // column distance / 30 seconds. A piece 3 columns away dies after 0.1 s, which
                // gives a ripple outward.
                if ((int)(item.m_Index / size.x) == (int)(m_Index / size.x))
                {
                    InvokeDeath(item, iBombRate, Mathf.Abs((item.m_Index % size.x) - (m_Index % size.x)) / 30.0f);
                    bombItems.Add(item);
                    ++cnt;
                }
            }
            else if (m_Kind == PuzzleKind.PANEL_BOMB_VERTICAL)
            {
                if ((int)(item.m_Index % size.x) == (int)(m_Index % size.x))
                {
                    InvokeDeath(item, iBombRate, Mathf.Abs((item.m_Index / size.x) - (m_Index / size.x)) / 30.0f);
                    bombItems.Add(item);
                    ++cnt;
                }
            }
            else
            {
                for (int i = 0; i < BombIndex.Length; ++i)
                {
                    // Offsets that land outside the grid are skipped. The column check below
                    // rejects offsets that wrap onto the next or previous row across the grid
                    // edge.
                    if (m_Index + BombIndex[i] < 0 || m_Index + BombIndex[i] >= size.x * size.y) { continue; }
                    if (m_Index + BombIndex[i] == item.m_Index && Mathf.Abs((m_Index % size.x) - ((m_Index + BombIndex[i]) % size.x)) <= 1)
                    {
                        InvokeDeath(item, iBombRate, 0);
                        bombItems.Add(item);
                        // A matched offset is moved out of range so that a second piece reporting
                        // the same cell cannot be counted again.
                        BombIndex[i] = (int)(size.x * size.y);
                        ++cnt;
                        break;
                    }
                }
            }
        }

        SetPointMove(cnt * score);

        if (OnReleaseBombItem != null)
        {
            // Listeners get every piece that was scheduled to die, the bomb included.
            OnReleaseBombItem(bombItems);
        }

        App.Sound.PlaySE("EXPLT");
    }

    public void OnTouchEggItem()
    {
        if (!IsEggPanel(m_Kind))
        {
            return;
        }

        var bombItems = new System.Collections.Generic.List<PuzzleItem>();

        // Targets are resting or falling pieces of the egg's base colour that are not in the
        // current trace. Where is deferred, so the Count() below runs the query again.
        var targets = m_Generator.m_PuzzleList.ToArray().Where(item => { return (item.m_State == PuzzleState.STAY || item.m_State == PuzzleState.MOVE) && (int)item.m_Kind == (int)m_Kind - (int)PuzzleKind.PANEL_EGG01 && !m_Generator.m_PressList.Contains(item); });
        foreach(var item in targets)
        {
            InvokeDeath(item, 1, 0);
            bombItems.Add(item);
        }

        // The egg removes itself along with its targets, so the score counts one extra piece.
        InvokeDeath(this, 1, 0);
        bombItems.Add(this);

        SetPointMove((1 + targets.Count()) * GameParameter.ScoreTable[0]);

        if (OnReleaseEggItem != null)
        {
            OnReleaseEggItem(bombItems);
        }

        App.Sound.PlaySE("BOMB");
    }

    private static void InvokeDeath(PuzzleItem iItem, int iBombRate, float iDelay)
    {
        // SetStateDeath is scheduled by name, so a later SetStateDeath guard or a recycled state
        // can turn the call into a no-op. The raised rate makes a bomb hit in a chain explode for
        // more points.
        iItem.Invoke("SetStateDeath", iDelay);
        iItem.m_BombRate = iBombRate + 1;
    }

    #endregion EVENT

    public void DestroyToUp(int iScore)
    {
        var size = GameParameter.PanelLength;
        // Sends the piece to the row just above the grid in the same column, then starts it one
        // more row higher so it falls in. At width 6 and height 5, index 14 moves to cell 2 + 30 =
        // 32 and starts at the position of cell 38.
        transform.localPosition = m_Generator.GetPuzzleLocalPos((int)(m_Index % size.x + size.x * (size.y + 0)));
        // The old cell is freed before SetIndex marks the new one, so pieces above can detect the
        // gap and fall.
        m_Generator.SetMapIndex(m_Index, false);
        SetIndex((int)(m_Index % (int)size.x + (int)(size.x * (size.y + 0))));
        transform.localPosition = m_Generator.GetPuzzleLocalPos(m_Index + (int)size.x);
        SetStateMove();
        // Added after the move, and the destroy listeners are notified only once the piece has
        // already been recycled above the grid.
        Player.AddScore(iScore);

        if (OnDestroyItem != null)
        {
            OnDestroyItem(this);
        }

    }

    public void DestroyToUp()
    {
        DestroyToUp(1);
    }

    public bool IsNormalPanel(PuzzleKind iKind)
    {
        // Obstacle kinds count as normal here, so they share the Puzzle layer with plain colours.
        if (IsBombPanel(iKind)) { return false; }
        if (IsEggPanel(iKind)) { return false; }
        if (iKind == PuzzleKind.PANEL_06) { return false; }
        return true;
    }

    public bool IsBombPanel(PuzzleKind iKind)
    {
        if (iKind == PuzzleKind.PANEL_BOMB_HORIZON ||
            iKind == PuzzleKind.PANEL_BOMB_VERTICAL ||
            iKind == PuzzleKind.PANEL_BOMB_SQUARE)
        {
            return true;
        }

        return false;
    }

    public bool IsEggPanel(PuzzleKind iKind)
    {
        if (iKind == PuzzleKind.PANEL_EGG01 ||
            iKind == PuzzleKind.PANEL_EGG02 ||
            iKind == PuzzleKind.PANEL_EGG03 ||
            iKind == PuzzleKind.PANEL_EGG04 ||
            iKind == PuzzleKind.PANEL_EGG05 ||
            iKind == PuzzleKind.PANEL_EGG06)
        {
            return true;
        }

        return false;
    }

    public bool IsObstaclePanel(PuzzleKind iKind)
    {
        if (iKind == PuzzleKind.PANEL_OBSTACLE ||
            iKind == PuzzleKind.PANEL_OBSTACLE_TARGET)
        {
            return true;
        }

        return false;
    }

    public GameObject SetPointLabel(int iPoint)
    {
        string label = string.Empty;
        // Zero or negative points clear the label to an empty string instead of showing a number.
        if (iPoint > 0)
        {
            label = iPoint.ToString();
        }

        PointLabel pointLabel;
        // Labels are kept per cell index by the generator. If there is none for this cell, nothing
        // is shown and null is returned.
        m_Generator.m_PointLabelList.TryGetValue(m_Index, out pointLabel);
        if (pointLabel == null) { return null; }
        pointLabel.SetText(label);

        return pointLabel.gameObject;
    }

    public void SetPointMove(int iPoint)
    {
        SetPointLabel(iPoint);
    }

    public IEnumerator SetPointMove(int iPoint, float iDelay)
    {
        yield return new WaitForSeconds(iDelay);
        SetPointMove(iPoint);
    }

    public void SetIndexSpritePos()
    {
        if (m_NormalSprite != null)
        {
            // Depth by row: Z = row - 1. Row 0 sits at -1 (nearest the camera) and row 3 at +2, so
            // lower rows draw in front.
            m_NormalSprite.transform.localPosition = Vector3.forward * (m_Index / (int)GameParameter.PanelLength.x) * (1.0f)
                                                     + Vector3.back * (1.0f);
        }
    }

    public void SetSwitchScore(int iScore)
    {
        m_SwitchScore = iScore;
    }

    public void PlayMovedAnim()
    {
        // Does not restart an animation that is already running, such as a bomb's idle loop.
        if (animation != null && !animation.isPlaying)
        {
            animation.Play("PanelMoved");
        }
    }

    public void PlayShake(float sec = 0.5f, Action callback = null){
        StartCoroutine(IE_PlayShake(sec, callback));
    }

    IEnumerator IE_PlayShake(float sec, Action callback)
    {
        while (sec > 0)
        {
            sec -= Time.deltaTime;
            // Each frame jumps the sprite to +0.006 or -0.006 on X. It is not re-centred at the
            // end, so the callback or a later ChangeSprite has to reset it.
            m_NormalSprite.transform.localPosition = Vector3.right * ((UnityEngine.Random.Range(0, 2) * 2 - 1) * 0.006f);

            yield return null;
        }

        if (callback != null)
        {
            callback();
        }
    }
    #region STATE

    /// <summary>
    /// ステートを[STAY]に設定する.
    /// </summary>
    public void SetStateStay()
    {
        // A dying piece cannot go back to resting. It only leaves DEATH through the recycle in
        // ExecStateDeath.
        if (IsState(PuzzleState.DEATH)) { return; }

        ColliderReset();
        m_BombRate = 1;
        m_State = PuzzleState.STAY;
        UpdateState = ExecStateStay;
    }

    void ExecStateStay()
    {
        var panelLength = GameParameter.PanelLength;
        // Each frame, a piece above the bottom row checks the cell below. If that cell is not
        // GROUND, it frees its own cell, takes the one below and falls one row, which repeats
        // until it lands.
        if (m_Index >= panelLength.x)
        {
            bool onGround = false;
            if (m_Generator.GetMapIndex(m_Index - (int)panelLength.x) == (int)PuzzleMapState.GROUND)
            {
                onGround = true;
            }

            if ( ! onGround)
            {
                m_NormalSprite.transform.localPosition = Vector3.zero;
                m_Generator.SetMapIndex(this.m_Index, false);
                SetIndex(this.m_Index - (int)panelLength.x);
                SetStateMove();
                return;
            }
        }

        //生成器が振動フラグをONにしていたら振動する
        if (m_Generator.IsVibe)
        {
            // Jitters the sprite by ±0.0015 on both axes each frame while the generator's vibrate
            // flag is on.
            m_NormalSprite.transform.localPosition = Vector3.right * ((UnityEngine.Random.Range(0, 2) * 2 - 1) * 0.0015f) +
                                                     Vector3.up * ((UnityEngine.Random.Range(0, 2) * 2 - 1) * 0.0015f);
        }


        //邪魔風船判定
        if (IsObstaclePanel(m_Kind))
        {
            m_ObstacleTime += Time.deltaTime;
            // After 5 seconds the piece shakes for 0.5 s and then returns to its earlier colour.
            // The timer is reset first, so the 5 seconds count again from here while the shake
            // runs.
            if (m_ObstacleTime > 5.0f)
            {
                m_ObstacleTime = 0;
                PlayShake(0.5f, () => {
                    m_Kind = m_ObstaclePrevKind;
                    ChangeSprite(PanelParts.DEFAULT_HEAD, 0);
                    m_TargetCursor.gameObject.SetActive(false);
                });
            }
        }
    }

    /// <summary>
    /// ステートを[MOVE]に設定する.
    /// </summary>
    public void SetStateMove()
    {
        m_State = PuzzleState.MOVE;

        // Falls from wherever it currently is to its cell's position. SetIndex must already hold
        // the target cell before this is called.
        m_StPos = transform.localPosition;
        m_EdPos = m_Generator.GetPuzzleLocalPos(m_Index);

        SetIndexSpritePos();
        transform.localScale = new Vector3(360.0f, 360.0f, 1.0f);
        m_MoveTime = 0.0f;
        m_MoveTimePlus = 0.0f;
        UpdateState = ExecStateMove;
    }

    void ExecStateMove()
    {
        if (IsState(PuzzleState.DEATH)) { return; }
        m_MoveTimePlus += Time.deltaTime * GameParameter.PuzzleFallSpeedRate;
        // Progress accelerates. With rate 1 and 0.1 s frames, m_MoveTime goes 0.11, 0.25, 0.44,
        // 0.70 and then 1.05, so the piece lands on the fifth frame.
        m_MoveTime += Time.deltaTime * GameParameter.PuzzleFallSpeedRate  + m_MoveTimePlus * m_MoveTimePlus;

        if (m_MoveTime > 1.0f)
        {
            m_MoveTime = 1.0f;
            // Landing hands control back to ExecStateStay, which checks again whether the cell
            // below is free.
            SetStateStay();
            PlayMovedAnim();
        }

        transform.localPosition = Vector3.Lerp(m_StPos, m_EdPos, m_MoveTime);
    }

    /// <summary>
    /// ステートを [PRESS]に設定する.
    /// </summary>
    public void SetStatePress()
    {
        if (IsState(PuzzleState.DEATH)) { return; }

        ColliderBack();
        m_State = PuzzleState.PRESS;
        // A pressed piece does nothing per frame until it is released, so it neither falls nor
        // jitters.
        UpdateState = null;

        SetIndexSpritePos();

        // The list is shared through the generator. Its first entry decides the trace's colour,
        // and its last entry is where OnMouseOverItem tests adjacency.
        m_Generator.m_PressList.Add(this);
    }

    /// <summary>
    /// ステートを [RELEASE]に設定する.
    /// </summary>
	public void SetStateRelease()
    {
        m_State = PuzzleState.RELEASE;
        UpdateState = ExecStateRelease;
        // Here m_MoveTime counts down from ReleaseToDestroyTime instead of tracking fall progress.
        m_MoveTime = GameParameter.ReleaseToDestroyTime;
        // Disabled so the releasing piece cannot be touched. BootDestroy turns it back on after
        // recycling.
        collider.enabled = false;

        // A trace head is redrawn as its CONNECT_HEAD21 form, keeping the same direction.
        if(m_LastPart == PanelParts.CONNECT_HEAD01)
        {
            ChangeSprite(PanelParts.CONNECT_HEAD21, m_LastDirection);
        }
    }

    void ExecStateRelease()
    {
        m_MoveTime -= Time.deltaTime;
        if (m_MoveTime < 0.0f)
        {
            m_Generator.CallParticlePress(transform.position + Vector3.back, m_Kind);
            // Recycling waits a further 0.2 s after the particle. Clearing UpdateState stops the
            // particle from spawning again on later frames.
            Invoke("BootDestroy", 0.2f);
            UpdateState = null;
        }
    }

    void BootDestroy()
    {
        // DestroyToUp moves the piece above the grid and sets it falling before the new sprite is
        // chosen.
        DestroyToUp(m_SwitchScore);

        // A kind queued with SetNextSprite wins. Otherwise the refill is a random plain colour.
        if (m_KindNext != PuzzleKind.NONE)
        {
            SetSprite(m_KindNext);
        }
        else
        {
            SetSpriteRandom();
        }

        collider.enabled = true;
    }

    /// <summary>
    /// ステートを [DEATH]に設定する.
    /// </summary>
    public void SetStateDeath()
    {
        // Only the first death request counts, even when several blasts schedule it. A released
        // piece is left to BootDestroy, which recycles it.
        if (IsState(PuzzleState.DEATH) || IsState(PuzzleState.RELEASE)) { return; }
        m_State = PuzzleState.DEATH;
        // m_MoveTime is reused as shrink progress from 0 to 1 in ExecStateDeath.
        m_MoveTime = 0.0f;
        SetIndexSpritePos();
        UpdateState = ExecStateDeath;
        m_Generator.CallParticleBomb(this.transform.position + Vector3.back * 1.0f);
        m_Generator.CallParticlePress(this.transform.position + Vector3.back * 2.0f, PuzzleKind.NONE);
    }

    void ExecStateDeath()
    {
        // Ten times frame speed, so the shrink from 360 to zero takes about 0.1 s.
        m_MoveTime += Time.deltaTime * 10.0f;
        if (m_MoveTime > 1.0f)
        {
            m_MoveTime = 1.0f;
            // Has no effect unless this piece is a bomb. A bomb caught in another blast explodes
            // here with its raised rate.
            OnTouchBombItem(m_BombRate);
            // DestroyToUp calls SetStateMove, which takes the piece out of DEATH and back to full
            // scale before the new random sprite is set.
            this.DestroyToUp(m_BombRate * GameParameter.ScoreTable[0]);
            SetSpriteRandom();
            return;
        }

        transform.localScale = Vector3.Lerp(new Vector3(360.0f, 360.0f, 1.0f), Vector3.zero, m_MoveTime);
    }
    #endregion STATE
    private bool IsState (PuzzleState iState) { return iState == m_State; }
}
