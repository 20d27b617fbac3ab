/*
 * Runs a solitaire board in Unity. The board has a triangle of 28 tableau slots in seven rows, a
 * stock and a waste in the deck, and foundation piles. The board state is the model mCards,
 * mirrored by one pooled card object per card id in mCardObjects. Pointer input arrives through
 * the CardDragListenerDelegate callbacks, which test a pairing with TestMove, fly the card over
 * with Move and then remove cards in EliminateCards; kings are removed alone. Most steps are
 * chains of ActionRun animations whose done callbacks carry the game forward, and
 * mIsRunningAnimate stays set while they play so that new input is refused. Completed steps are
 * pushed onto mHistoryOperations for UndoOperation to replay backwards, outcomes reach a listener
 * through FireEvent, and the hint, auto-collect, magic stick, wild-card and celebration routines
 * all read and change the same model and flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Every card spawned in SpawnCards has its CardDraggableListener pointed back at this view, so the
/// CardDragListenerDelegate methods below receive all pointer input for cards. They refuse or
/// ignore input whenever an animation flag, a held drag or a non-Running state makes the board
/// busy.
/// </summary>
public class GameView : MonoBehaviour, CardDragListenerDelegate
{
    public enum DeckExpandType
    {
        LeftOpen,
        RightOpen,
    }

    /// <summary>
    /// Board lifecycle. Awake and Clear set Empty. DealCardsAnimate sets DealingCards and switches
    /// to Running once all 28 deal moves report done. AutoCollect sets AutoCollecting. The drag
    /// callbacks act only in Running.
    /// </summary>
    public enum State
    {
        Empty,
        DealingCards,
        Running,
        AutoCollecting,
    }

    /// <summary>
    /// Outcome codes for a proposed pairing. TestMove as written yields only OkMove,
    /// ErrorNotMovable, ErrorCardToEmpty and ErrorWrongSum. For ErrorNotMovable, AttemptMove
    /// returns the held cards; for the other errors it also shakes the target card.
    /// </summary>
    public enum MoveResultCode
    {
        OkMove,
        OkMoveAndReveal,
        ErrorSameColor,
        ErrorValueUnordered,
        ErrorNonKingToFree,
        ErrorNonAceToFoundation,
        ErrorDiffSuitToFoundation,
        ErrorTooManyCardToFoundation,
        ErrorUnorderedToFoundation,
        ErrorCardToDeck,
        ErrorCardToEmpty,
        ErrorWrongSum,
        ErrorNotSameColor,
        ErrorNotMovable,
    }

    /// <summary>
    /// Notifications sent through FireEvent to handleEventDelegate. Begin and End values bracket
    /// one animation. The payload depends on the sender: MoveData for pairings, DrawData for draws,
    /// a CardPosition for the magic stick, and an int score for some EliminateCard events.
    /// </summary>
    public enum EventType
    {
        DragCardWillBegin,
        DragCardBegan,
        DragCardEnded,
        ConcatCardBegin,
        ConcatCardEnd,
        ConcatCardAndRevealBegin,
        ConcatCardAndRevealStartReveal,
        ConcatCardAndRevealEnd,
        ConcatCardUsingMagicStickBegin,
        ConcatCardUsingMagicStickEnd,
        DrawCardBegin,
        DrawCardEnd,
        UndoConcatCard,
        UndoDrawCard,
        DealCardBegin,
        DealCardEnd,
        CelebrateBegin,
        CelebrateEnd,
        Collect,
        UndoCollect,
        EliminateCard,
        UndoEliminate,
        DrawToLeft
    }

    /// <summary>
    /// Per-game values kept apart from the card layout; LoadGameExtraData copies the deck traverse
    /// count and limit from it into this view.
    /// </summary>
    public struct ExtraData
    {
        public List<Operation> historyOps;
        public List<int> cardConcatTimes;
        public int deckTraverseCount;
        public int deckTraverseLimit;
        public int drawCountMode;
    }

    /// <summary>
    /// Listener signature; data may be null, because FireEvent defaults it to null.
    /// </summary>
    public delegate void HandleGameViewEvent(EventType eventType, object data);

    // utility properties
    public State currentState
    {
        get
        {
            return mCurrentState;
        }
    }

    /// <summary>
    /// Single subscriber for FireEvent; while it is null, every event is dropped without error.
    /// </summary>
    public HandleGameViewEvent handleEventDelegate { get; set; }

    public int maxDrawCount
    {
        get
        {
            return mMaxDrawCount;
        }
    }

    /// <summary>
    /// A board counts as finished once every tableau column is empty; cards left in the deck or
    /// foundation are not looked at. CancelAnim and CollectLoop both read this.
    /// </summary>
    public bool isFinished
    {
        get
        {
            if (IsTableauEmpty()) return true;
            return false;
        }
    }

    /// <summary>
    /// Walks all tableau columns and stops at the first non-empty one.
    /// </summary>
    private bool IsTableauEmpty()
    {
        List<CardModel>[] tableau = this[ContainerType.TABLEAU];
        for (int i = 0, imax = tableau.Length; i < imax; ++i)
        {
            if (tableau[i].Count > 0)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Decides whether the rest can be left to AutoCollect. With no traverse cap (a negative limit)
    /// and one-card draws, it is enough that no tableau card is face down. Otherwise the stock must
    /// also be empty and the waste must hold at most one card. For example, with a cap, an empty
    /// stock, two waste cards and nothing face down, the result is false.
    /// </summary>
    public bool isAutoCollectable
    {
        get
        {
            if (mDeckTraverseLimit < 0 && maxDrawCount == 1)
            {
                return unrevealedCount == 0;
            }
            var deck = this[ContainerType.DECK];
            return unrevealedCount == 0 && deck[0].Count == 0 && deck[1].Count <= 1;
        }
    }

    /// <summary>
    /// A non-empty stock always means a draw is possible, so that case returns early. Otherwise
    /// GenerateHints is lazy, and MoveNext builds only the first hint before stopping. The board is
    /// a dead end only when that iterator yields nothing at all.
    /// </summary>
    public bool isDeadEnd
    {
        get
        {
            if (mCards[(int)ContainerType.DECK][0].Count != 0) return false;
            return !GenerateHints().GetEnumerator().MoveNext();
        }
    }

    /// <summary>
    /// True when no uncovered, face-up tableau card has a partner. For each such card it first asks
    /// TryGenerateEliminateOperation, which covers the other tableau slots and the deck tops. It
    /// then asks DeckExistCardToEliminate, which covers every deck card.
    /// </summary>
    private bool NothingCanEliminate()
    {
        List<CardModel>[] tableau = this[ContainerType.TABLEAU];
        for (int i = 0; i < tableau.Length; i++)
        {
            if (tableau[i].Count != 0)
            {
                int cardId = tableau[i][0].id;
                if (IsCardMovable(cardId))
                {
                    CardPosition pos = new CardPosition(ContainerType.TABLEAU, i, 0);
                    Operation op = TryGenerateEliminateOperation(pos);
                    if (op != null) return false;
                    if (DeckExistCardToEliminate(pos)) return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Scans every card of every deck column, starting from the last column and from the top of
    /// each pile downwards, not only the top cards. A buried stock card that passes TestMove with
    /// the given card therefore counts as a partner.
    /// </summary>
    private bool DeckExistCardToEliminate(CardPosition position)
    {
        List<CardModel>[] deck = this[ContainerType.DECK];
        for (int i = deck.Length - 1; i >= 0; --i)
        {
            if (deck[i].Count != 0)
            {
                for (int j = deck[i].Count - 1; j >= 0; --j)
                {
                    CardPosition deckPosition = new CardPosition(ContainerType.DECK, i, j);
                    MoveResultCode mrc = TestMove(position, deckPosition);
                    if (mrc == MoveResultCode.OkMove)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Looks only at tableau columns 0 to 9, in all their rows. Returns true at the first movable
    /// card for which CurPositionCanConcat finds a worthwhile target.
    /// </summary>
    private bool ExistMovableCards()
    {
        for (int i = 0; i < 10; ++i)
        {
            for (int j = 0, jmax = mCards[(int)ContainerType.TABLEAU][i].Count; j < jmax; ++j)
            {
                int cardId = mCards[(int)ContainerType.TABLEAU][i][j].id;
                if (IsCardMovable(cardId))
                {
                    CardPosition cardPosition = new CardPosition(ContainerType.TABLEAU, i, j);
                    if (CurPositionCanConcat(cardPosition))
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Tries the card at position against every movable card in columns 0 to 9 other than its own
    /// column. A result of OkMoveAndReveal counts at once; an OkMove counts only when IsUselessMove
    /// does not reject it.
    /// </summary>
    private bool CurPositionCanConcat(CardPosition position)
    {
        for (int i = 0; i < 10; i++)
        {
            if (i != position.col)
            {
                for (int j = 0, jmax = mCards[(int)ContainerType.TABLEAU][i].Count; j < jmax; ++j)
                {
                    int cardId = mCards[(int)ContainerType.TABLEAU][i][j].id;

                    if (IsCardMovable(cardId))
                    {
                        CardPosition cardPosition = new CardPosition(ContainerType.TABLEAU, i, j);
                        var mrc = TestMove(position, cardPosition);

                        if (mrc == MoveResultCode.OkMoveAndReveal)
                        {
                            return true;
                        }

                        if (mrc == MoveResultCode.OkMove)
                        {
                            if (!IsUselessMove(position, cardPosition))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Judges a move by the card left under the source. Two base cards (row 0 each) make the move
    /// useless, and a base card moving onto a covered row makes it useful. Otherwise, a face-down
    /// card under the source is worth revealing. A face-up card under the source with the same
    /// color and number as the target card makes the move useless. Example: a source at row 3 on a
    /// red 8, moving to a red 8, is useless.
    /// </summary>
    private bool IsUselessMove(CardPosition fromPosition, CardPosition toPosition)
    {
        if (fromPosition.row == 0 && toPosition.row == 0)
        {
            return true;
        }
        if (fromPosition.row == 0 && toPosition.row != 0)
        {
            return false;
        }
        CardModel cardfrom = mCards[(int)ContainerType.TABLEAU][fromPosition.col][fromPosition.row - 1];
        CardModel cardto = mCards[(int)ContainerType.TABLEAU][toPosition.col][toPosition.row];
        if (cardfrom.frontIsShown == false)
        {
            return false;
        }
        if (cardfrom.suitColor == cardto.suitColor && cardfrom.cardNumber == cardto.cardNumber)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Number of face-down cards across all tableau columns; isAutoCollectable compares it with
    /// zero.
    /// </summary>
    public int unrevealedCount
    {
        get
        {
            List<CardModel>[] tableau = this[ContainerType.TABLEAU];
            int count = 0;
            for (int i = 0; i < tableau.Length; i++)
            {
                for (int j = 0; j < tableau[i].Count; j++)
                {
                    count += tableau[i][j].frontIsShown ? 0 : 1;
                }
            }
            return count;
        }
    }


    /// <summary>
    /// Card model at a container, column and row; the List indexer throws if the row lies past the
    /// column's end.
    /// </summary>
    public CardModel this[CardPosition position]
    {
        get
        {
            return mCards[(int)position.containerType][position.col][position.row];
        }
    }

    /// <summary>
    /// Returns the live column list, not a copy, so adding to or removing from it changes the board
    /// model.
    /// </summary>
    public List<CardModel> this[ColumnPosition position]
    {
        get
        {
            return mCards[(int)position.containerType][position.col];
        }
    }

    /// <summary>
    /// All columns of one container. The cols name arrays further down index scene objects by
    /// (int)containerType in the order Deck, Foundation, Tableau.
    /// </summary>
    public List<CardModel>[] this[ContainerType containertType]
    {
        get
        {
            return mCards[(int)containertType];
        }
    }

    /// <summary>
    /// Forwards to handleEventDelegate only when one is set.
    /// </summary>
    void FireEvent(EventType eventType, object data = null)
    {
        if (handleEventDelegate != null)
        {
            handleEventDelegate(eventType, data);
        }
    }

    /// <summary>
    /// Busy while the animation flag is set or while a drag still holds cards in mTouchingCards, so
    /// a pickup blocks new input just as an animation does.
    /// </summary>
    public bool isRunningAnimate
    {
        get
        {
            return mIsRunningAnimate || mTouchingCards.Count > 0;
        }
    }
    /// <summary>
    /// True while a hint sequence from AnimateHintMove or AnimateHintDraw is playing; their last
    /// step and StopHintingAnimate set mRunningHintAnimate back to null.
    /// </summary>
    public bool isRunningHintAnimate
    {
        get
        {
            return mRunningHintAnimate != null;
        }
    }

    /// <summary>
    /// Resources paths. An object taken from ObjectPool under one of these paths is recycled under
    /// the same path, so each path also serves as the pool key.
    /// </summary>
    private const string CARD_PREFAB_PATH = "Prefabs/GameCore/PokerCard";
    private const string CARD_GLOW_PREFAB_PATH = "Prefabs/Effects/CardGlow";
    private const string CELEBRATE_FIREWORK_PREFAB_PATH = "Prefabs/Effects/Fireworks";
    private const string MS_IN_PREFAB_PATH = "Prefabs/Effects/msineffect";
    private const string MS_OUT_PREFAB_PATH = "Prefabs/Effects/msouteffect";
    private const string MS_PREFAB_PATH = "Prefabs/Effects/mseffect";
    private const string ADD_50_PATH = "Prefabs/Effects/Add50";
    private const string GOOD_X2_PATH = "Prefabs/Effects/GoodX2";
    private const string NICE_X2_PATH = "Prefabs/Effects/NiceX2";
    private const string GREAT_X2_PAHT = "Prefabs/Effects/GreatX2";
    private const string AMAZING_X3_PATH = "Prefabs/Effects/AmazingX3";
    private const string EXCELLENT_X3_PATH = "Prefabs/Effects/ExcellentX3";
    private const string UNBELIVEABLE_X4_PATH = "Prefabs/Effects/UnbeliveableX4";
    private const string ROW_CLEAR_PATH = "Prefabs/Effects/RowClear";

    /// <summary>
    /// Speeds in world units per second. Move durations are a distance divided by one of these; for
    /// example, a 3-unit trip at kMoveCardsSpeed 25 lasts 0.12 s.
    /// </summary>
    private readonly float kMoveCardsBackSpeed = 30;
    private readonly float kMoveHintCardsSpeed = 15;
    private readonly float kMoveMagicStickCardsSpeed = 20;
    private readonly float kFixColSpeed = 10;
    private readonly float kDrawCardsSpeed = 15;
    private readonly float kMoveCardsSpeed = 25;
    /// <summary>
    /// GetHitPoint treats the last mFrontFacingCardAtDeckCount - 1 rows of a deck column other than
    /// column 0 as cards hit at their left part.
    /// </summary>
    private readonly int mFrontFacingCardAtDeckCount = 3;
    /// <summary>
    /// Depth step between stacked cards on z. Deck row r sits at -(r + 1) * 0.02, so row 0 is at
    /// -0.02 and row 9 at -0.2.
    /// </summary>
    private readonly float mCardThickness = 0.02f;

    // card game logic properties
    public DeckExpandType deckExpandType;
    public TableauController tableauController;
    public GameObject magicStickRight;
    public GameObject magicStickLeft;
    /// <summary>
    /// z given to cards that are picked up, moved, thrown or removed; TakeUpCards stacks each
    /// further card 0.02 lower than this.
    /// </summary>
    public float takenUpCardPositionZ;

    public float deckHorzPadding;
    public float tableauVertPaddingFront;
    public float tableauVertPaddingBack;

    /// <summary>
    /// Owner of the shared state this view reads and writes: the draw button, the combo counter,
    /// the wild-card flag, the audio counter and the result dialog.
    /// </summary>
    public Game game;
    /// <summary>
    /// Card objects held by the current drag. A deck or foundation card is held alone; a tableau
    /// card is held with every card after it in its column. Index 0 is the card the drag started
    /// on, and OnCardDragEnded clears the list.
    /// </summary>
    public List<GameObject> mTouchingCards = new List<GameObject>();
    /// <summary>
    /// Pooled glow objects currently attached to thrown cards; CleanCelebrate recycles any that
    /// remain.
    /// </summary>
    List<GameObject> mUsingCardGlow = new List<GameObject>();

    /// <summary>
    /// Pooled objects waiting in ScheduleRecycle, mapped to their pool path, so ExecuteSchedules
    /// can recycle them at once when the board is cleared.
    /// </summary>
    Dictionary<GameObject, string> schedulingRecycle = new Dictionary<GameObject, string>();

    /// <summary>
    /// Board model: mCards[container][column] is a list running from bottom (row 0) to top. Object
    /// positions and every lookup are derived from it.
    /// </summary>
    private List<CardModel>[][] mCards;
    /// <summary>
    /// Card objects sorted by card id in SpawnCards, so mCardObjects[id] is the object for that id;
    /// this requires ids to run from 0 without gaps.
    /// </summary>
    private List<GameObject> mCardObjects;
    /// <summary>
    /// One counter per card, indexed by card id and zeroed in SpawnCards; GetConcatCount reads it.
    /// </summary>
    private List<int> mCardConcatTimes;
    /// <summary>
    /// Undo stack of completed operations. It is cleared after a magic stick use, a wild-card
    /// removal and a refill, so undo never reaches back past those steps.
    /// </summary>
    public Stack<Operation> mHistoryOperations = new Stack<Operation>();
    /// <summary>
    /// Card objects hidden by eliminations, newest on top. EliminateCards pushes the first card of
    /// a pair before the second, so undo pops the second card first.
    /// </summary>
    Stack<GameObject> eliminatedCards = new Stack<GameObject>();

    private GameObject usingMagicStick;
    private GameObject usingStickMovePath;
    private bool mTouchingCardsHaveMoved;
    /// <summary>
    /// Cards per draw, taken from the game data; used for hint draw counts and for the stepping in
    /// GetValidOprandsFromDeck.
    /// </summary>
    private int mMaxDrawCount;
    /// <summary>
    /// Deck pass counter and its cap; a negative cap means there is no limit (see
    /// HasReachedDeckTraverseLimit).
    /// </summary>
    private int mDeckTraverseCount;
    private int mDeckTraverseLimit;
    /// <summary>
    /// The object under the dragged card and the frame that highlights it; OnCardDragMoved rebuilds
    /// the frame only when that object changes.
    /// </summary>
    private GameObject touchCardCollider;
    private GameObject touchCardGlow;
    /// <summary>
    /// Glows created by WildCardGlow; DestroyCardGlow destroys them and sets their entries to null
    /// without removing the entries.
    /// </summary>
    List<GameObject> hintWild = new List<GameObject>();

    /// <summary>
    /// 当前是否正在执行动画，用来防止玩家在动画期间操作
    /// </summary>
    private bool mIsRunningAnimate;

    /// <summary>
    /// Left-hand layout flag from preferences; it picks which magic stick button is shown and which
    /// button the stick trail starts from.
    /// </summary>
    private bool mLeftHand;
    /// <summary>
    /// The repeating auto-hint countdown and the follow-up second hint; CancelAutoHint stops both.
    /// </summary>
    ActionRun mCountDownToAutoHint;
    ActionRun mCountDownToAutoHintVice;
    [SerializeField]
    GameObject deck0Base;
    [SerializeField]
    GameObject deck1Base;
    [SerializeField]
    GameObject deck2Base;
    [SerializeField]
    GameObject deck3Base;
    public Button buttonRefill;

    /// <summary>
    /// Sequence of the hint animation now playing, with the objects it created; StopHintingAnimate
    /// stops the one and destroys the others.
    /// </summary>
    ActionRun mRunningHintAnimate;
    List<GameObject> mHintObjects = new List<GameObject>();

    State mCurrentState;

    bool isCollectingBack;
    List<HintPosition> shownCardList;
    List<HintPosition>[] cardMovablePos;
    /// <summary>
    /// Foundation pile that the next collected run goes to; Collecting advances it only when its
    /// animation ends.
    /// </summary>
    int collectingPos;
    Operation hintOperation;
    HintMoveData theBestHint;
    /// <summary>
    /// Mode of the running game, kept static; Collectable, isContinue and FindMagicStickOperation
    /// read it for their suit and color rules.
    /// </summary>
    public static GameMode curGameMode;
    public GameMode selectGameMode;
    /// <summary>
    /// Per-column counts filled by GenerateMovableNumsOfCol: how many cards, from a column's first
    /// movable card to its top, could leave that column.
    /// </summary>
    public List<int>
        movableNumsOfCol;
    bool countChange;
    bool eAndChangeCount;
    GameObject shoupai;


    /// <summary>
    /// True while the wild-card mask is shown; OnCardDragWillBegin refuses drags until
    /// CancelShowMask resets it.
    /// </summary>
    public bool isWaitingUseWildCard;

    bool collectAndReveal = true;
    int drawingPos = 4;
    /// <summary>
    /// Stock refills left. StartGame sets it to 0, 2 or 4 by mode, each refill from OnDeck0Clicked
    /// spends one, and undoing a DRAWTOLEFT gives one back. The number is shown on deck0Base.
    /// </summary>
    int drawCardsCount = 5;

    /// <summary>
    /// Celebration state: a skip flag read by WaitShoupai and ScheduleThrowCard, and a count of
    /// exploded cards; CelebrateEnd fires when the count reaches 52.
    /// </summary>
    bool mIsCelebrateSkipped;
    int mExplodedCardCount;

    /// <summary>
    /// Row-clear bonus indexed by the row number round(sqrt((col + 1) * 2)). That number is 1 for
    /// the single top slot and 7 for the bottom row of seven slots, so entry 0 is never picked;
    /// clearing row 4 scores 2000.
    /// </summary>
    readonly int[] rowClearScore = { 0, 10000, 5000, 3000, 2000, 1500, 1000, 500 };
    /// <summary>
    /// Fade actions that CleanCelebrate stops and sets to null.
    /// </summary>
    ActionRun[] mFadeInAndOut = new ActionRun[8];
    List<ActionRun> actionsThrow = new List<ActionRun>();
    List<ActionRun> actionsRotate = new List<ActionRun>();
    List<GameObject> scoreAnimList = new List<GameObject>();

    /// <summary>
    /// Sets up the view before any game. It puts the board in Empty, reads the hand mode from
    /// preferences and listens for later changes, subscribes to dialog events, and warms the pools
    /// with 52 card objects and one of each magic stick effect.
    /// </summary>
    void Awake()
    {
        mCurrentState = State.Empty;

        mLeftHand = Prefs.Instance.GetBool("left_hand_mode");
        magicStickLeft.SetActive(mLeftHand);
        magicStickRight.SetActive(!mLeftHand);
        Prefs.Instance.AddOnValueChangeListener("left_hand_mode", OnHandModeChange);

        DialogManager.Instance.onDialogEvent += OnDialogEvent;

        ObjectPool.Instance.PreloadObjects(CARD_PREFAB_PATH, 52);
        ObjectPool.Instance.PreloadObjects(MS_IN_PREFAB_PATH, 1);
        ObjectPool.Instance.PreloadObjects(MS_OUT_PREFAB_PATH, 1);
        // 预加载的东西需要启用，否则会错误
        GameObject tempMS = ObjectPool.Instance.GetObject(MS_PREFAB_PATH);
        tempMS.SetActive(true);
        tempMS.SetActive(false);
        ObjectPool.Instance.RecycleObject(MS_PREFAB_PATH, tempMS);
    }

    void OnDialogEvent(DialogController dialog, DialogController.EventType etype)
    {
        if (dialog.isFullScreen)
        {
            // 仅当全屏 dialog 显示或消失时才需要处理
            if (etype == DialogController.EventType.AnimateDismissStart
                || etype == DialogController.EventType.AnimateShowFinish)
            {
                // A full-screen dialog that has shown hides the view; one that is dismissing does so
                // only while another full-screen dialog stays open.
                bool hasFullScreenDialog = etype == DialogController.EventType.AnimateShowFinish
                    || null != DialogManager.Instance.dialogs.Find(d => dialog != d && d.isFullScreen);
                // Invisible is chosen while any full-screen dialog covers the view, and Default
                // otherwise. For example, dismissing one of two open full-screen dialogs keeps
                // Invisible. The layer is rewritten only on change because SetLayerRecursively
                // walks every child.
                int newLayer = hasFullScreenDialog ? LayerMask.NameToLayer("Invisible") : LayerMask.NameToLayer("Default");

                // 设置 layer
                if (newLayer != gameObject.layer)
                {
                    SetLayerRecursively(gameObject, newLayer);
                }
            }
        }
    }

    /// <summary>
    /// Depth-first: sets the layer on the object and then on every descendant.
    /// </summary>
    void SetLayerRecursively(GameObject gobj, int layer)
    {
        gobj.layer = layer;
        for (int i = 0; i < gobj.transform.childCount; i++)
        {
            GameObject child = gobj.transform.GetChild(i).gameObject;
            SetLayerRecursively(child, layer);
        }
    }

    /// <summary>
    /// Linear search through every column of every container, so its cost grows with the card
    /// count. Callers use it after each model change to learn where a card now sits. An absent id
    /// gives a default CardPosition rather than an error.
    /// </summary>
    public CardPosition GetCardPositionById(int cardId)
    {
        for (int i = 0; i < mCards.Length; i++)
        {
            List<CardModel>[] cardsByContainerType = mCards[i];
            for (int j = 0; j < cardsByContainerType.Length; j++)
            {
                List<CardModel> cards = cardsByContainerType[j];
                for (int k = 0; k < cards.Count; k++)
                {
                    if (cardId == cards[k].id)
                        return new CardPosition((ContainerType)i, j, k);
                }
            }
        }

        return new CardPosition();
    }

    /// <summary>
    /// Cards from position.row up to the column's top, at most maxCardCount of them; the default of
    /// 65535 leaves the list uncapped for these piles. The list is new, but its items are the same
    /// model objects as on the board.
    /// </summary>
    List<CardModel> RetrieveCardList(CardPosition position, int maxCardCount = 65535)
    {
        var cards = this[new ColumnPosition(position)];
        List<CardModel> result = new List<CardModel>();
        for (int i = position.row; i < cards.Count && result.Count < maxCardCount; i++)
        {
            result.Add(this[new CardPosition(position.containerType, position.col, i)]);
        }
        return result;
    }

    /// <summary>
    /// World position for a slot. Deck and foundation cards stack on their column's base object,
    /// with z stepped by row. Tableau cards sit on their slot's base, with z set by the column
    /// index alone.
    /// </summary>
    public Vector3 GetCardTargetWorldPosition(CardPosition position)
    {
        switch (position.containerType)
        {
            case ContainerType.DECK:
                Vector3 pos = GetGameObjectAtColBase(new ColumnPosition(position)).transform.position;
                return new Vector3(pos.x, pos.y, -(position.row + 1) * mCardThickness);
            case ContainerType.FOUNDATION:
                return GetGameObjectAtColBase(new ColumnPosition(position)).transform.position
                    + new Vector3(0, 0, -(position.row + 1) * mCardThickness);
            case ContainerType.TABLEAU:
                Vector3 tablueaPos = GetGameObjectAtColBase(new ColumnPosition(position)).transform.position;
                var cards = this[new ColumnPosition(position)];
                int facingUpCardsBeneathCount = 0;
                int facingDownCardsBeneathCount = 0;
                for (int i = 0; i < position.row; i++)
                {
                    if (cards[i].frontIsShown)
                    {
                        facingUpCardsBeneathCount++;
                    }
                    else
                    {
                        facingDownCardsBeneathCount++;
                    }
                }

                // z = -(col + 25) * 0.02, so slot 0 sits at -0.5 and slot 27 at -1.04; each later
                // slot is one step lower in z than the slot before it.
                tablueaPos.z -= (position.col + 24 + 1) * mCardThickness;
                return tablueaPos;
        }

        // Any container outside the three cases gets the origin.
        return new Vector3();
    }

    /// <summary>
    /// Valid only after SpawnCards has sorted mCardObjects by id.
    /// </summary>
    GameObject GetGameObjectWithCardId(int cardId)
    {
        return mCardObjects[cardId];
    }

    /// <summary>
    /// Scene lookup by name: the container object is found with GameObject.Find, and its child
    /// named cardbase plus the column number is returned, for example Tableau/cardbase12.
    /// </summary>
    GameObject GetGameObjectAtColBase(ColumnPosition colPos)
    {
        string[] cols = { "Deck", "Foundation", "Tableau" };
        return GameObject.Find(cols[(int)colPos.containerType]).transform.Find("cardbase" + colPos.col).gameObject;
    }

    /// <summary>
    /// Card objects from position.row up to the column's top, in model order. CardPosition is a
    /// struct, so stepping the row of this local copy leaves the caller's value unchanged.
    /// </summary>
    List<GameObject> GetGameObjectListFromPos(CardPosition position)
    {
        List<GameObject> gobjList = new List<GameObject>();
        var col = this[new ColumnPosition(position)];
        while (position.row < col.Count)
        {
            gobjList.Add(GetGameObjectWithCardId(this[position].id));
            position.row++;
        }
        return gobjList;
    }

    /// <summary>
    /// Inverse of GetGameObjectAtColBase. The parent's name picks the container and the digits
    /// after cardbase give the column, so cardbase7 under Tableau gives (Tableau, 7). An unknown
    /// parent name makes Array.IndexOf return -1.
    /// </summary>
    ColumnPosition GetCardBaseColPosition(GameObject obj)
    {
        string[] cols = { "Deck", "Foundation", "Tableau" };
        return new ColumnPosition(
            (ContainerType)Array.IndexOf(cols, obj.transform.parent.name),
            int.Parse(obj.name.Substring("cardbase".Length))
        );
    }

    /// <summary>
    /// Builds the board model from game data. It reads drawCount, then, for each of the three
    /// containers, builds one list per column holding clones of the given models, so play never
    /// changes the source data.
    /// </summary>
    public void LoadGameData(IBasicGameData data)
    {
        mMaxDrawCount = data.drawCount;
        mCards = new List<CardModel>[3][];
        for (int i = 0; i < 3; i++)
        {
            var columns = data[(ContainerType)i];
            mCards[i] = new List<CardModel>[columns.Length];
            for (int j = 0; j < columns.Length; j++)
            {
                var column = columns[j];
                mCards[i][j] = new List<CardModel>();
                for (int k = 0; k < column.Count; k++)
                {
                    mCards[i][j].Add(column[k].Clone() as CardModel);
                }
            }
        }

        // Turns the first 24 stock cards face down, so the stock must hold at least 24 cards when
        // this runs.
        for (int i = 0; i < 24; i++)
        {
            mCards[(int)ContainerType.DECK][0][i].frontIsShown = false;
        }
    }

    /// <summary>
    /// A negative deckTraverseLimit means there is no cap on deck passes.
    /// </summary>
    public void LoadGameExtraData(ExtraData extras)
    {
        mDeckTraverseCount = extras.deckTraverseCount;
        mDeckTraverseLimit = extras.deckTraverseLimit;
    }

    /// <summary>
    /// Resets the hint helpers and the collect and draw positions. It then takes one pooled card
    /// object per model, binds it to its model and to this view as drag listener, and parents it
    /// under this view.
    /// </summary>
    void SpawnCards()
    {
        collectingPos = 0;
        drawingPos = 4;
        shownCardList = new List<HintPosition>();
        movableNumsOfCol = new List<int>();
        cardMovablePos = new List<HintPosition>[13];
        for (int i = 0; i < 13; i++)
        {
            cardMovablePos[i] = new List<HintPosition>();
        }
        // 生成卡片
        mCardObjects = new List<GameObject>();
        for (int i = 0; i < 3; i++)
        {
            foreach (List<CardModel> col in mCards[i])
            {
                for (int j = 0; j < col.Count; j++)
                {
                    GameObject cardObj = ObjectPool.Instance.GetObject(CARD_PREFAB_PATH);
                    cardObj.SetActive(true);
                    cardObj.GetComponent<CardController>().Init(col[j]);
                    cardObj.transform.parent = transform;
                    cardObj.GetComponent<CardDraggableListener>().listenerDelegate = this;
                    mCardObjects.Add(cardObj);
                }
            }
        }

        // Sorting by id turns mCardObjects into an id-indexed table for GetGameObjectWithCardId.
        mCardObjects.Sort(
            (GameObject obj1, GameObject obj2) =>
            {
                int id1 = obj1.GetComponent<CardController>().data.id;
                int id2 = obj2.GetComponent<CardController>().data.id;

                if (id1 < id2)
                    return -1;
                else if (id1 > id2)
                    return 1;
                else
                    return 0;
            }
        );
        for (int i = 0; i < mCardObjects.Count; i++)
        {
            mCardObjects[i].gameObject.transform.localScale = new Vector3(1f, 1f);
        }
        // One counter per card object, all zero at the start of a game.
        mCardConcatTimes = new List<int>();
        for (int i = 0; i < mCardObjects.Count; i++)
        {
            mCardConcatTimes.Add(0);
        }
    }

    /// <summary>
    /// Returns all card objects to the pool with their rotation reset, then drops the model. A
    /// second call finds an empty list and only resets the model again.
    /// </summary>
    void ClearCards()
    {
        mTouchingCards.Clear();
        if (mCardObjects != null)
        {
            foreach (GameObject obj in mCardObjects)
            {
                obj.SetActive(false);
                obj.transform.rotation = new Quaternion();
                ObjectPool.Instance.RecycleObject(CARD_PREFAB_PATH, obj);
            }
            mCardObjects.Clear();
        }

        mCards = null;
    }

    /// <summary>
    /// Releases effect objects without waiting: the magic stick goes back to its pool, the stick
    /// trail object is destroyed, and every object still waiting in ScheduleRecycle is recycled
    /// now.
    /// </summary>
    void ExecuteSchedules()
    {
        if (usingMagicStick != null)
        {
            usingMagicStick.SetActive(false);
            ObjectPool.Instance.RecycleObject(MS_PREFAB_PATH, usingMagicStick);
            usingMagicStick = null;
        }

        if (usingStickMovePath != null)
        {
            usingStickMovePath.SetActive(false);
            Destroy(usingStickMovePath);
            usingMagicStick = null;
        }

        foreach (var i in schedulingRecycle)
        {
            ObjectPool.Instance.RecycleObject(i.Value, i.Key);
        }
        schedulingRecycle.Clear();
    }

    /// <summary>
    /// Deals the 28 tableau cards. All card objects are first placed on the stock: stock cards at
    /// their own rows, and tableau cards face down from stock row 24 up. Each tableau card then
    /// flies to its slot, bottom row first, and a shared counter waits for all 28 moves before the
    /// game goes to Running and the cards flip.
    /// </summary>
    void DealCardsAnimate()
    {
        mCurrentState = State.DealingCards;
        FireEvent(EventType.DealCardBegin);

        float start = Time.realtimeSinceStartup;

        List<CardModel>[] deck = this[ContainerType.DECK];
        List<CardModel>[] tableau = this[ContainerType.TABLEAU];
        for (int i = 0; i < deck[0].Count; ++i)
        {
            GetGameObjectWithCardId(deck[0][i].id).transform.position = GetCardTargetWorldPosition(new CardPosition(ContainerType.DECK, 0, i));
        }
        for (int i = 0; i < tableau.Length; ++i)
        {
            for (int j = 0; j < tableau[i].Count; ++j)
            {
                GameObject obj = GetGameObjectWithCardId(tableau[i][j].id);
                var cardCtrl = obj.GetComponent<CardController>();
                cardCtrl.frontShown = false;

                // The cards of column i are placed at stock row i + 24, so they start above the 24
                // stock cards.
                obj.transform.position = GetCardTargetWorldPosition(new CardPosition(ContainerType.DECK, 0, i + 24));
            }
        }

        // Forces normal time so the deal durations play at their stated length.
        Time.timeScale = 1;

        print("timeScale = " + Time.timeScale);

        int doneCount = 0;
        SoundManager.GetInstance().PlayAudio(1, "deal_cards", true);
        mIsRunningAnimate = true;
        // Runs once per finished deal move. The 28th call stops the deal sound, sets Running and
        // starts the flips. mIsRunningAnimate stays set until FlipCardsInTable counts its own
        // flips.
        ActionRunCallFunc.CallFunc cf = delegate
        {
            doneCount++;
            if (doneCount == 28)
            {
                SoundManager.GetInstance().StopAudio(1);
                mCurrentState = State.Running;

                FlipCardsInTable();
                FireEvent(EventType.DealCardEnd);

                print("deal used time === " + (Time.realtimeSinceStartup - start));
            }
        };

        // Move duration per row, indexed by 6 - i: the bottom row (i = 6) takes 0.52 s and the top
        // slot takes 1.0 s. Row i covers slots i(i+1)/2 through that slot plus i; for example, i =
        // 3 covers slots 6 to 9.
        float[] deals = { 0.52f, 0.6f, 0.68f, 0.76f, 0.84f, 0.92f, 1.0f };
        for (int i = 6; i >= 0; i--)
        {
            int firstCol = i * (i + 1) / 2;
            int lastCol = firstCol + i;
            for (int j = lastCol; j >= firstCol; j--)
            {
                var p = new CardPosition(ContainerType.TABLEAU, j, 0);
                GameObject obj = GetGameObjectWithCardId(tableau[j][0].id);
                Vector3 dest = GetCardTargetWorldPosition(p);
                ActionRunMoveTo moveToAction = new ActionRunMoveTo(this, obj.transform, dest, deals[6 - i]);

                ActionRunCallFunc callFuncAction = new ActionRunCallFunc(this, cf);
                new ActionRunSequence(this, new ActionRun[] { moveToAction, callFuncAction }).Run();
            }
        }

        // Flips the top stock card while the deal is still running.
        FlipDeckFirstCard();
    }

    /// <summary>
    /// Flips the dealt cards in diagonal passes. Pass i starts at slot i(i+1)/2 - 1, the last slot
    /// of row i, and adds j at each step. Pass 1 visits 0, 1, 3, 6, 10, 15, 21 and pass 2 visits 2,
    /// 4, 7, 11, 16, 22. Pass i starts after 0.2 × (i - 1) s.
    /// </summary>
    void FlipCardsInTable()
    {
        float indent = 0.2f;
        var tab = this[ContainerType.TABLEAU];

        // Only the flips after the first of each pass report back, 6 + 5 + … + 0 = 21 of them, so
        // mIsRunningAnimate clears at 21; the seven first flips are not awaited.
        int doneCount = 0;
        ActionRunCallFunc.CallFunc cf = delegate
        {
            doneCount++;
            if (doneCount == 21)
                mIsRunningAnimate = false;
        };
        for (int i = 1; i <= 7; i++)
        {
            int next = i * (i + 1) / 2 - 1;
            GameObject obj = GetGameObjectWithCardId(tab[next][0].id);
            ActionRun flip = obj.GetComponent<CardController>().CreateFlipAction(false, 0.5f);
            if (i == 1)
            {
                flip.Run();
            }
            else
            {
                new ActionRunSequence(this, new ActionRun[] { new ActionRunWait(this, indent * (i - 1)), flip }).Run();
            }

            for (int j = i; j < 7; j++)
            {
                next += j;
                obj = GetGameObjectWithCardId(tab[next][0].id);
                flip = obj.GetComponent<CardController>().CreateFlipAction(false, 0.5f);
                ActionRunCallFunc callFunc = new ActionRunCallFunc(this, cf);
                if (i == 1)
                {
                    new ActionRunSequence(this, new ActionRun[] { flip, callFunc }).Run();
                }
                else
                {
                    new ActionRunSequence(this, new ActionRun[] { new ActionRunWait(this, indent * (i - 1)), flip, callFunc }).Run();
                }
            }
        }
    }

    /// <summary>
    /// Resets the view between games. ExecuteSchedules must run before StopAllCoroutines: it
    /// recycles the objects waiting in ScheduleRecycle, and stopping those coroutines afterwards
    /// keeps them from recycling the same objects again.
    /// </summary>
    public void Clear()
    {
        StopHintingAnimate();
        CancelAutoHint();

        CleanCelebrate();
        ClearCards();
        ExecuteSchedules();

        StopAllCoroutines();
        mHistoryOperations.Clear();
        scoreAnimList.Clear();
        game.eliminateReward.Clear();
        mIsRunningAnimate = false;
        mCurrentState = State.Empty;

        DestroyCardGlow();
    }

    /// <summary>
    /// Starts a new game on a model already loaded by LoadGameData. It sets the refill budget for
    /// the mode, resets the deck bases, buttons, wild-card and combo state, then spawns the card
    /// objects and deals.
    /// </summary>
    public void StartGame(GameMode gm)
    {
        curGameMode = gm;
        if (gm == GameMode.ONE_RUN)
        {
            drawCardsCount = 1;
        }
        else if (gm == GameMode.THREE_RUNS)
        {
            drawCardsCount = 3;
        }
        else
        {
            drawCardsCount = 5;
        }
        // The budget counts refills beyond the first pass: ONE_RUN gives 0, THREE_RUNS gives 2 and
        // any other mode gives 4.
        drawCardsCount--;
        deck0Base.SetActive(true);
        deck0Base.GetComponentInChildren<TextMesh>().text = "" + drawCardsCount;
        deck1Base.SetActive(true);
        deck2Base.SetActive(true);
        deck3Base.SetActive(false);
        game.buttonDraw.gameObject.SetActive(true);
        Prefs.Instance.SetBool("can_use_refill", true);
        buttonRefill.gameObject.SetActive(false);
        countChange = false;
        eAndChangeCount = false;
        game.buttonDraw.interactable = true;
        game.continuousCount = 0;
        game.mCanEliminateAnyCard = false;
        isWaitingUseWildCard = false;
        SpawnCards();
        DealCardsAnimate();
    }

    /// <summary>
    /// A card is usable when it is face up and, in the tableau, not covered. Slots above 20 form
    /// the bottom row and are always free. Any other slot col in row layer is covered by slots col
    /// + layer and col + layer + 1. Example: slot 4 has layer round(sqrt(10)) = 3 and becomes free
    /// once slots 7 and 8 are empty.
    /// </summary>
    bool IsCardMovable(int cardId)
    {
        CardPosition position = GetCardPositionById(cardId);
        bool frontIsShown = mCards[(int)position.containerType][position.col][position.row].frontIsShown;
        if (!frontIsShown)
        {
            return false;
        }
        if (position.containerType != ContainerType.TABLEAU)
        {
            return true;
        }
        int col = position.col;
        if (col > 20)
        {
            return true;
        }

        int layer = (int)System.Math.Round(System.Math.Sqrt((col + 1) * 2));
        if ((mCards[(int)ContainerType.TABLEAU][col + layer].Count == 0 && mCards[(int)ContainerType.TABLEAU][col + layer + 1].Count == 0))
        {
            return true;
        }

        return false;
    }

    #region CardDragListenerDelegate

    /// <summary>
    /// Gatekeeper for a new drag. Hint and score animations stop first. The drag is then refused
    /// while the board is busy, outside Running, or while a wild card is pending; otherwise it is
    /// allowed only for a movable card that is not shaking.
    /// </summary>
    public bool OnCardDragWillBegin(GameObject obj, PointerEventData data)
    {
        StopHintingAnimate();
        CancelAnim();
        print("drag will begin");

        FireEvent(EventType.DragCardWillBegin);
        if (isRunningAnimate || currentState != State.Running)
        {
            print("return " + isRunningAnimate + "   " + (currentState != State.Running));
            return false;
        }
        if (isWaitingUseWildCard)
        {
            return false;
        }

        if (obj.GetComponent<CardController>() != null)
        {
            return !obj.GetComponent<CardController>().isShaking && IsCardMovable(obj.GetComponent<CardController>().data.id);
        }
        return false;
    }

    /// <summary>
    /// Fills mTouchingCards with the objects that will travel with the drag. It returns early while
    /// busy, which includes already holding cards, so a running drag is never extended.
    /// </summary>
    public void OnCardDragBegan(GameObject obj, PointerEventData data, bool isDragEnable)
    {
        if (isRunningAnimate || currentState != GameView.State.Running)
        {
            return;
        }

        FireEvent(EventType.DragCardBegan);

        CardPosition position = GetCardPositionById(obj.GetComponent<CardController>().data.id);

        // 单卡直接加入，不带相互压着的那些卡片
        if (position.containerType == ContainerType.DECK)
        {
            mTouchingCards.Add(obj);
        }
            // 同理，后花色轴只有最上面的牌有用
        else if (position.containerType == ContainerType.FOUNDATION)
        {
            mTouchingCards.Add(obj);
        }
        else  // 牌桌列，带上该牌之后的所有卡片
        {
            for (int i = position.row; i < this[new ColumnPosition(position.containerType, position.col)].Count; ++i)
            {
                mTouchingCards.Add(GetGameObjectWithCardId(this[new CardPosition(position.containerType, position.col, i)].id));
            }
        }

        mTouchingCardsHaveMoved = false;
        print("touchingcards size1 === " + mTouchingCards.Count);

    }

    /// <summary>
    /// On the first move event, the held cards are raised to the taken-up depth. The cards after
    /// the first follow by the same offset; the first card is not shifted here. The nearest
    /// overlapped target then gets a frame highlight, rebuilt only when the target changes.
    /// </summary>
    public void OnCardDragMoved(GameObject card, PointerEventData data, Vector3 offset)
    {
        if (!mTouchingCardsHaveMoved)
        {
            TakeUpCards(mTouchingCards);
            mTouchingCardsHaveMoved = true;
        }

        for (int i = 1; i < mTouchingCards.Count; ++i)
        {
            mTouchingCards[i].transform.position += offset;
        }

        GameObject overlappedObj = FindNearestOverlappedObjBelow(card);
        if (overlappedObj != touchCardCollider && overlappedObj != null)
        {
            touchCardCollider = overlappedObj;

            UnityEngine.Object.Destroy(touchCardGlow);

            if (overlappedObj.GetComponent<CardController>() != null)
            {
                int id = overlappedObj.GetComponent<CardController>().data.id;
                if (IsCardMovable(id))
                {
                    GameObject overlappedCard = GetGameObjectWithCardId(id);

                    // Width and height are written onto the loaded prefab's FrameHintCard before
                    // Instantiate, so the copy gets the card's sprite size plus 0.2 and 0.16 of
                    // padding.
                    GameObject prefabFrame = Resources.Load<GameObject>("Prefabs/Effects/FrameTouchCardGlow");
                    var hintCard = prefabFrame.GetComponent<FrameHintCard>();
                    var sr = overlappedCard.GetComponent<SpriteRenderer>();
                    hintCard.height = sr.size.y * sr.transform.localScale.y + 0.16f;
                    hintCard.width = sr.size.x * sr.transform.localScale.x + 0.2f;
                    touchCardGlow = UnityEngine.Object.Instantiate(prefabFrame,
                        overlappedCard.transform.position, new Quaternion());
                }
            }
        }

        // With nothing under the card, the highlight is removed and the target is forgotten, so
        // the next overlap rebuilds it.
        if (overlappedObj == null)
        {
            UnityEngine.Object.Destroy(touchCardGlow);

            touchCardCollider = null;
        }
    }

    /// <summary>
    /// Click handling for a non-king card. It finds a partner with TryGenerateEliminateOperation,
    /// flies the card to it with Move, and removes both cards in EliminateCards when the move
    /// lands. Returns whether a partner was found.
    /// </summary>
    private bool AutoMoveCard2(CardPosition cardPos)
    {
        Operation op = TryGenerateEliminateOperation(cardPos);

        if (op != null)
        {
            MoveData moveData = (MoveData)op.data;

            if (op.type == Operation.Type.ELIMINATE)
            {
                mIsRunningAnimate = true;
                this.Move(moveData.fromPosition, moveData.toPosition, false, () =>
                {
                    mIsRunningAnimate = false;
                    FireEvent(EventType.ConcatCardBegin, moveData);
                    // twoCards is false only for a same-position operation, such as a king's.
                    EliminateCards(moveData.fromPosition, moveData.toPosition, moveData.fromPosition != moveData.toPosition);

                    if (RemoveDeck0LastCard(moveData.fromPosition, moveData.toPosition))
                    {
                        UpdateButtonDrawState();
                    }
                });
            }
        }

        return op != null;
    }

    /// <summary>
    /// Ends a press. A press without movement is a click, which leads to a wild-card removal, a
    /// king removal or a partner search. A real drag tries the nearest overlapped card instead.
    /// mTouchingCards is cleared at the end.
    /// </summary>
    public void OnCardDragEnded(GameObject sender, PointerEventData data, bool hasMoved)
    {
        UnityEngine.Object.Destroy(touchCardGlow);

        print("drag end " + mTouchingCards.Count);
        if (mIsRunningAnimate || currentState != GameView.State.Running)
        {
            return;
        }

        if (mIsRunningAnimate)
        {
            return;
        }

        // Only the card that began the drag can end it.
        if (mTouchingCards.Count > 0 && mTouchingCards[0] != sender)
        {
            return;
        }

        FireEvent(EventType.DragCardEnded);

        if (false == hasMoved)  // click card
        {
            if (sender.GetComponent<CardController>() != null)
            {
                CardPosition from = GetCardPositionById(sender.GetComponent<CardController>().data.id);

                if (IsCardMovable(sender.GetComponent<CardController>().data.id))
                {
                    // With a wild card active, the clicked card is removed alone. History and the
                    // eliminated stack are cleared so undo cannot bring the card back, and the
                    // mask is taken down.
                    if (game.canEliminateAnyCard)
                    {
                        EliminateOneCard(from);
                        mHistoryOperations.Clear();
                        eliminatedCards.Clear();
                        mTouchingCards.Clear();
                        CancelShowMask();
                        return;
                    }
                    if (!sender.GetComponent<CardController>().isShaking)
                    {
                        CardPosition cardPos = GetCardPositionById(this[from].id);
                        // Kings are removed alone; any other card looks for a partner through
                        // AutoMoveCard2 and shakes when none exists.
                        if (mCards[(int)cardPos.containerType][cardPos.col][cardPos.row].cardNumber == (int)CardModel.CardNumber.NUM_K)
                        {
                            EliminateOneCard(cardPos);
                        }
                        else if (!AutoMoveCard2(cardPos))
                        {
                            ShakeCards(mTouchingCards);
                        }
                    }
                }
            }
        }
        else
        {
            // The drop target is chosen by the same nearest-overlap rule as the highlight.
            // Dropping on the card's own position, or on an empty slot base, returns the cards to
            // where they were.
            GameObject overlappedObj = FindNearestOverlappedObjBelow(sender);

            if (null != overlappedObj)
            {
                CardPosition fromPosition = GetCardPositionById(sender.GetComponent<CardController>().data.id);
                if (overlappedObj.GetComponent<CardController>() != null)
                {
                    CardPosition toPosition = GetCardPositionById(overlappedObj.GetComponent<CardController>().data.id);
                    if (fromPosition == toPosition)
                    {
                        MoveCardsback();
                    }
                    else
                    {
                        AttemptMove(fromPosition, toPosition);
                    }
                }
                else
                {
                    MoveCardsback();
                }
            }
            else
            {
                MoveCardsback();
            }
        }

        mTouchingCards.Clear();
        print("clear touching cards");
    }

    /// <summary>
    /// Coroutine form of the wild-card removal: it removes the card, waits one second, then clears
    /// the flag, history and eliminated stack and takes down the mask.
    /// </summary>
    IEnumerator UseWildCard(CardPosition position)
    {
        EliminateOneCard(position);
        yield return new WaitForSeconds(1.0f);
        game.mCanEliminateAnyCard = false;
        mHistoryOperations.Clear();
        eliminatedCards.Clear();
        mTouchingCards.Clear();
        CancelShowMask();
    }

    /// <summary>
    /// Removes one card without a partner by passing the same position twice with twoCards false.
    /// The draw button is refreshed when the card was at stock row 0.
    /// </summary>
    void EliminateOneCard(CardPosition position)
    {
        FireEvent(EventType.ConcatCardBegin, new MoveData(position, position));
        EliminateCards(position, position, false);
        if (RemoveDeck0LastCard(position, position))
        {
            UpdateButtonDrawState();
        }
    }

    /// <summary>
    /// True when the pass about to start is the last one allowed; for example, limit 3 and count 2
    /// give true. A negative limit never caps.
    /// </summary>
    bool HasReachedDeckTraverseLimit()
    {
        return mDeckTraverseLimit >= 0 && mDeckTraverseCount + 1 == mDeckTraverseLimit;
    }

    /// <summary>
    /// Enables drawing while the stock has cards or a refill remains. Once both are gone, the draw
    /// button is disabled, and the refill button appears if the can_use_refill preference allows
    /// it.
    /// </summary>
    public void UpdateButtonDrawState()
    {
        if (mCards[(int)ContainerType.DECK][0].Count == 0
            && drawCardsCount == 0)
        {
            game.buttonDraw.interactable = false;
            if (Prefs.Instance.GetBool("can_use_refill"))
            {
                buttonRefill.gameObject.SetActive(true);
            }
        }
        else
        {
            game.buttonDraw.interactable = true;
            buttonRefill.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Stock click. An empty stock takes the waste back through Draw2 and spends one refill.
    /// Otherwise one card moves to the waste, the new stock top flips, and a one-card DRAW is
    /// recorded when that flip ends.
    /// </summary>
    public void OnDeck0Clicked()
    {
        // Restarts the draw button animator in its Empty state, ending any highlight left by
        // AnimateHintDraw.
        game.buttonDraw.GetComponent<Animator>().Play("Empty", game.buttonDraw.GetComponent<Animator>().GetLayerIndex("Base Layer"), 0f);
        var deck = this[ContainerType.DECK];
        if (deck[0].Count == 0)
        {
            Draw2();
            drawCardsCount = drawCardsCount - 1;
            deck0Base.GetComponentInChildren<TextMesh>().text = "" + drawCardsCount;
        }
        else
        {
            ColumnPosition p = new ColumnPosition(ContainerType.DECK, 0);

            int drawCount;
            // This branch runs only while the stock holds cards, so drawCount is 1 here.
            if (0 == this[p].Count)
            {
                drawCount = 0;
            }
            else
            {
                drawCount = 1;
            }

            if (drawCount == 0 && HasReachedDeckTraverseLimit())
            {
                print("deck traverse limited");
                return;
            }
            print("draw cards count == " + drawCount);

            mIsRunningAnimate = true;
            FireEvent(EventType.DrawCardBegin, new DrawData(drawCount));
            Draw(drawCount, isReversed: false, animDoneCallback: () =>
                {
                    mIsRunningAnimate = false;

                    FlipDeckFirstCard(() =>
                        {
                            UpdateButtonDrawState();

                            FireEvent(EventType.DrawCardEnd, new DrawData(drawCount));
                            // 因为发手牌的时候已经放置于正面朝下的状态，所以补牌的时候也执行翻转动作
                            mHistoryOperations.Push(new Operation(Operation.Type.DRAW,
                                                                  new DrawData(1)));
                        }
                    );

                    // Runs before the flip finishes, so the button state is refreshed now and
                    // again when the flip ends.
                    UpdateButtonDrawState();
                }
            );
        }
    }

    /// <summary>
    /// Flips the card now on top of the stock over 0.3 s, then calls animDoneCallback. With an
    /// empty stock it flips nothing and never calls the callback. Instead it clears
    /// mIsRunningAnimate, refreshes the draw button, fires DrawCardEnd and records a DRAW itself.
    /// </summary>
    void FlipDeckFirstCard(System.Action animDoneCallback = null)
    {
        ActionRun.DoneCallback dc = delegate(ActionRun action)
        {
            if (animDoneCallback != null)
            {
                animDoneCallback();
            }
        };

        int firstCardIndex = mCards[(int)ContainerType.DECK][0].Count;
        if (firstCardIndex == 0)
        {
            mIsRunningAnimate = false;
            UpdateButtonDrawState();

            FireEvent(EventType.DrawCardEnd, new DrawData(1));
            // 因为发手牌的时候已经放置于正面朝下的状态，所以补牌的时候也执行翻转动作
            mHistoryOperations.Push(new Operation(Operation.Type.DRAW,
                                                  new DrawData(1)));

            return;
        }

        int firstCard = mCards[(int)ContainerType.DECK][0][firstCardIndex - 1].id;
        GameObject frontCard = GetGameObjectWithCardId(firstCard);
        ActionRun flip = frontCard.GetComponent<CardController>().CreateFlipAction(false, 0.3f);
        flip.doneCallback = dc;
        flip.Run();
    }

    /// <summary>
    /// Turns the whole waste back into the stock, flips the new stock top, and records a DRAWTOLEFT
    /// with the card count so UndoOperation can deal those cards back out.
    /// </summary>
    public void Draw2()
    {
        mIsRunningAnimate = true;

        int drawCount = mCards[(int)ContainerType.DECK][1].Count;

        FireEvent(EventType.DrawCardBegin, new DrawData(drawCount));
        DrawBackToLeft(drawCount, isReversed: false, animDoneCallback: () =>
        {
            // An empty waste brings no card back: there is no stock top to turn, nor a draw to record.
            if (drawCount > 0)
            {
                FlipDeckFirstCard();
            }

            mIsRunningAnimate = false;

            FireEvent(EventType.DrawCardEnd, new DrawData(drawCount));
            mHistoryOperations.Push(new Operation(Operation.Type.DRAWTOLEFT,
                                                  new DrawData(drawCount)));
        });
    }

    /// <summary>
    /// mIsRunningAnimate stays set through the effect and the return animation; the last callback
    /// in RefillAnim clears it.
    /// </summary>
    public void UseRefill()
    {
        mIsRunningAnimate = true;
        StartCoroutine(RefillAnim());
    }

    /// <summary>
    /// Plays the refill effect for 2.4 s with the stock base hidden, then moves the waste back into
    /// the stock as Draw2 does. History is cleared afterwards, so the refill cannot be undone.
    /// </summary>
    IEnumerator RefillAnim()
    {
        deck0Base.SetActive(false);
        GameObject refillAnim = UnityEngine.Object.Instantiate(
            Resources.Load<GameObject>("Prefabs/Effects/Refill"), new Vector3(0, 0), new Quaternion());
        yield return new WaitForSeconds(2.4f);
        refillAnim.SetActive(false);
        UnityEngine.Object.Destroy(refillAnim);
        deck0Base.SetActive(true);

        int drawCount = mCards[(int)ContainerType.DECK][1].Count;

        FireEvent(EventType.DrawCardBegin, new DrawData(drawCount));
        DrawBackToLeft(drawCount, isReversed: false, animDoneCallback: () =>
        {
            if (drawCount > 0)
            {
                FlipDeckFirstCard();
            }

            mIsRunningAnimate = false;
            FireEvent(EventType.DrawCardEnd, new DrawData(drawCount));
            mHistoryOperations.Clear();
            UpdateButtonDrawState();
        });
    }
    #endregion

    /// <summary>
    /// Checks the top card of tableau columns 0 to 9 and collects any column that Collectable
    /// accepts. For an empty column the row is -1, and Collectable rejects it through its
    /// card-count check.
    /// </summary>
    public void CollectAfterChange()
    {
        for (int i = 0; i < 10; i++)
        {
            var position = new CardPosition(ContainerType.TABLEAU, i, mCards[(int)ContainerType.TABLEAU][i].Count - 1);
            if (Collectable(position))
            {
                CollectingCards(position);
            }
        }
    }

    public int GetConcatCount(int cardId)
    {
        return mCardConcatTimes[cardId];
    }

    /// <summary>
    /// Pops the newest operation and plays it backwards, with mIsRunningAnimate set until the
    /// animation ends. FLIP first undoes the stock flip and then calls itself again to undo the
    /// ELIMINATE pushed under it.
    /// </summary>
    public void UndoOperation()
    {
        StopHintingAnimate();
        if (mHistoryOperations.Count > 0)
        {
            Operation op = mHistoryOperations.Peek();
            mHistoryOperations.Pop();

            print("undo operation == " + op);

            // Move animates the last card between the recorded columns, and UndoConcatCard tells
            // the listener when it lands.
            if (op.type == Operation.Type.CONCAT)
            {
                MoveData moveData = (MoveData)op.data;

                mIsRunningAnimate = true;
                Move(moveData.fromPosition, moveData.toPosition, isReversed: true, animDoneCallback: () =>
                {
                    mIsRunningAnimate = false;
                    FireEvent(EventType.UndoConcatCard, moveData);
                });
            }
            else if (op.type == Operation.Type.CONCAT_REVEAL)
            {
                // The card revealed by the move sits one row under the source, so it is flipped
                // back before the moved card returns.
                MoveData moveData = (MoveData)op.data;
                CardPosition position = new CardPosition(
                 moveData.fromPosition.containerType,
                 moveData.fromPosition.col,
                 moveData.fromPosition.row - 1);
                mIsRunningAnimate = true;
                Flip(position, isReversed: true, animDoneCallback: () =>
                {
                    Move(moveData.fromPosition, moveData.toPosition, isReversed: true, animDoneCallback: () =>
                    {
                        mIsRunningAnimate = false;
                        FireEvent(EventType.UndoConcatCard, moveData);
                    });
                });
            }
            else if (op.type == Operation.Type.DRAW)
            {
                // DrawBack returns exactly one card whatever drawCount holds. If the stock still
                // has cards, its top is flipped first.
                DrawData drawData = (DrawData)op.data;

                mIsRunningAnimate = true;
                if (mCards[(int)ContainerType.DECK][0].Count == 0)  // 将第一张翻转过来，然后将手牌返回去
                {
                    DrawBack(drawData.drawCount, isReversed: true, animDoneCallback: () =>
                    {
                        mIsRunningAnimate = false;
                        UpdateButtonDrawState();
                    });
                }
                else
                {
                    FlipDeckFirstCard(
                          animDoneCallback: () =>
                          {
                              DrawBack(drawData.drawCount, isReversed: true, animDoneCallback: () =>
                              {
                                  mIsRunningAnimate = false;
                                  UpdateButtonDrawState();
                              });
                          }
                    );
                }

                // Fired at once, before the return animation ends.
                FireEvent(EventType.UndoDrawCard, drawData);
            }
            else if (op.type == Operation.Type.DRAWTOLEFT)
            {
                // Reverses a Draw2. Draw with isReversed moves the stock back to the waste and
                // reverses the waste to restore its order, and the spent refill is given back.
                DrawData drawData = (DrawData)op.data;

                mIsRunningAnimate = true;
                Draw(drawData.drawCount, isReversed: true, animDoneCallback: () =>
                {
                    mIsRunningAnimate = false;
                    drawCardsCount++;
                    deck0Base.GetComponentInChildren<TextMesh>().text = "" + drawCardsCount;
                    UpdateButtonDrawState();

                    FireEvent(EventType.DrawToLeft, new DrawData(drawData.drawCount));
                });
            }
            else if (op.type == Operation.Type.FLIP)
            {
                mIsRunningAnimate = true;
                FlipDeckFirstCard(animDoneCallback: () =>
                {
                    UndoOperation();
                });
            }
            else if (op.type == Operation.Type.ELIMINATE)
            {
                MoveData moveData = (MoveData)op.data;

                List<GameObject> objs = new List<GameObject>();
                // A same-position record is a lone card, such as a king or a wild-card removal;
                // otherwise two cards come back. Restored models are appended to their recorded
                // columns.
                if (moveData.fromPosition == moveData.toPosition)
                {
                    GameObject card1 = eliminatedCards.Peek();
                    eliminatedCards.Pop();

                    card1.SetActive(true);

                    CardModel model1 = card1.GetComponent<CardController>().data;
                    // The model is rebuilt from the card object's own data, with mCardValue - 1 as
                    // the value argument, not read back from the history entry.
                    CardModel cardModel1 = new CardModel(model1.id, model1.mCardValue - 1, model1.frontIsShown);

                    CardPosition position1 = moveData.fromPosition;
                    mCards[(int)position1.containerType][position1.col].Add(cardModel1);

                    card1.transform.position = GetCardTargetWorldPosition(position1);
                    card1.transform.rotation = new Quaternion(0, 0, 0, 0);

                    objs.Add(card1);
                    var objIter = objs.GetEnumerator();
                    objIter.MoveNext();

                    mIsRunningAnimate = true;
                    RecoverCardAnim(objIter, animDoneCallback: () =>
                    {
                        mIsRunningAnimate = false;
                        FireEvent(EventType.UndoEliminate, moveData);
                    });
                }
                else
                {
                    // EliminateCards pushed cardA before cardB, so card1 is cardB and card2 is
                    // cardA. cardB's model therefore returns to toPosition and cardA's to
                    // fromPosition.
                    GameObject card1 = eliminatedCards.Peek();
                    eliminatedCards.Pop();
                    GameObject card2 = eliminatedCards.Peek();
                    eliminatedCards.Pop();

                    card1.SetActive(true);
                    card2.SetActive(true);

                    CardModel model1 = card1.GetComponent<CardController>().data;
                    CardModel model2 = card2.GetComponent<CardController>().data;

                    CardModel cardModel1 = new CardModel(model1.id, model1.mCardValue - 1, model1.frontIsShown);
                    CardModel cardModel2 = new CardModel(model2.id, model2.mCardValue - 1, model2.frontIsShown);

                    CardPosition position1 = moveData.fromPosition;
                    CardPosition position2 = moveData.toPosition;

                    mCards[(int)position1.containerType][position1.col].Add(cardModel2);
                    mCards[(int)position2.containerType][position2.col].Add(cardModel1);

                    card1.transform.position = GetCardTargetWorldPosition(position2);
                    card1.transform.rotation = new Quaternion(0, 0, 0, 0);

                    card2.transform.position = GetCardTargetWorldPosition(position1);
                    card2.transform.rotation = new Quaternion(0, 0, 0, 0);

                    objs.Add(card1);
                    objs.Add(card2);
                    var objIter = objs.GetEnumerator();
                    objIter.MoveNext();

                    mIsRunningAnimate = true;
                    RecoverCardAnim(objIter, animDoneCallback: () =>
                    {
                        mIsRunningAnimate = false;
                        FireEvent(EventType.UndoEliminate, moveData);
                    });
                }
                UpdateButtonDrawState();
            }
        }
    }

    /// <summary>
    /// Flies restored cards in from below the screen. The first starts at (-4.52, -11) and a
    /// second, if the iterator has one, at (4.52, -11); both move to positions already set on them,
    /// together over 0.13 s. The iterator must already point at the first card.
    /// </summary>
    void RecoverCardAnim(IEnumerator<GameObject> getNext, System.Action animDoneCallback = null)
    {
        const float duration = 0.13f;
        GameObject leftCard = getNext.Current;
        Vector3 leftDest = leftCard.transform.position;
        leftCard.transform.position = new Vector3(-4.52f, -11f);
        ActionRun leftAction = new ActionRunMoveTo(this, leftCard.transform, leftDest, duration);

        ActionRun action;
        if (getNext.MoveNext())
        {
            GameObject rightCard = getNext.Current;
            Vector3 rightDest = rightCard.transform.position;
            rightCard.transform.position = new Vector3(4.52f, -11f);
            ActionRun rightAction = new ActionRunMoveTo(this, rightCard.transform, rightDest, duration);
            action = new ActionRunSpawn(this, new ActionRun[] { leftAction, rightAction });
        }
        else
        {
            action = leftAction;
        }

        ActionRun.DoneCallback cb = delegate(ActionRun inner_action)
        {
            if (animDoneCallback != null)
            {
                animDoneCallback();
            }
        };
        action.doneCallback = cb;
        action.Run();
    }

    /// <summary>
    /// Shows a suggested move with sprite copies on the Hint sorting layer while the real cards
    /// stay put. The copies fly to where the cards would land and wait 0.5 s; then they are
    /// destroyed and doneCallback runs.
    /// </summary>
    void AnimateHintMove(MoveData moveData, System.Action doneCallback = null)
    {
        List<CardModel> cardsToMove = RetrieveCardList(moveData.fromPosition);

        // create copies of these card objects
        mHintObjects = new List<GameObject>();
        for (int i = 0; i < cardsToMove.Count; ++i)
        {
            GameObject obj = new GameObject();
            obj.transform.parent = transform;
            GameObject original = GetGameObjectWithCardId(cardsToMove[i].id);
            obj.AddComponent<SpriteRenderer>();
            obj.GetComponent<SpriteRenderer>().sprite = original.GetComponent<CardController>().spriteRenderer.sprite;
            obj.GetComponent<SpriteRenderer>().sortingLayerName = "Hint";
            obj.transform.position = original.transform.position;
            obj.transform.localScale = original.GetComponent<CardController>().spriteRenderer.transform.localScale;
            mHintObjects.Add(obj);
        }

        // The copies are raised before the frame is built around them.
        TakeUpCards(mHintObjects);
        GameObject frame = FrameHintCard.CreateGameObjectObject(mHintObjects);
        frame.transform.parent = mHintObjects[0].transform;

        // 临时修改数据模型，用于计算目标位置
        List<CardModel> fromColumn = this[new ColumnPosition(moveData.fromPosition)];
        List<CardModel> toColumn = this[new ColumnPosition(moveData.toPosition)];
        // Target positions are read from the model, so the cards are moved in the model during
        // setup and moved back right after the sequence starts; the actions keep the destinations
        // computed in between. For a same-position hint, the append and the removal hit one list
        // and cancel out.
        toColumn.AddRange(cardsToMove);
        fromColumn.RemoveRange(fromColumn.Count - cardsToMove.Count, cardsToMove.Count);
        TakeUpCards(mHintObjects);

        // animate
        List<ActionRun> actions = new List<ActionRun>();
        for (int i = 0; i < cardsToMove.Count; ++i)
        {
            CardPosition position = GetCardPositionById(cardsToMove[i].id);
            Vector3 dest = GetCardTargetWorldPosition(position);
            // Duration from distance at 15 units/s; for example, 3 units take 0.2 s.
            float delay = Vector3.Distance(mHintObjects[i].transform.position, dest) / kMoveHintCardsSpeed;
            actions.Add(new ActionRunMoveTo(this, mHintObjects[i].transform, dest, delay));
        }

        ActionRunCallFunc act = new ActionRunCallFunc(this, delegate
        {
            DestroyObjectsAndClear(mHintObjects);
            mRunningHintAnimate = null;
            if (doneCallback != null)
            {
                doneCallback();
            }
        });

        // All moves run together, then a 0.5 s pause, then cleanup. mRunningHintAnimate holds the
        // sequence so StopHintingAnimate can end it early.
        mRunningHintAnimate = new ActionRunSequence(this, new ActionRun[] { new ActionRunSpawn(this, actions), new ActionRunWait(this, 0.5f), act });
        mRunningHintAnimate.Run();

        // 恢复数据模型
        fromColumn.AddRange(cardsToMove);
        toColumn.RemoveRange(toColumn.Count - cardsToMove.Count, cardsToMove.Count);
    }

    /// <summary>
    /// 给予抽牌建议的动画
    /// </summary>
    /// <param name="drawData">抽牌信息</param>
    /// <param name="doneCallback">动画结束回调</param>
    public void AnimateHintDraw(DrawData drawData, System.Action doneCallback = null)
    {
        // Hints a draw. With no data and cards in the stock, it builds a count of
        // min(maxDrawCount, stock size). A count of zero plays a fade on a frame over the stock
        // base and then calls doneCallback. Any other count highlights the draw button and does
        // not call doneCallback.
        if (drawData == null && mCards[(int)ContainerType.DECK][0].Count != 0)
        {
            drawData = (DrawData)new Operation(Operation.Type.DRAW,
                                               new DrawData(Math.Min(maxDrawCount, mCards[(int)ContainerType.DECK][0].Count))).data;
        }
        if (drawData.drawCount == 0)
        {
            List<GameObject> cards = new List<GameObject>();
            cards.Add(GetGameObjectAtColBase(new ColumnPosition(ContainerType.DECK, 0)));

            GameObject frame = FrameHintCard.CreateGameObjectObject(cards);
            mHintObjects.Add(frame);
            mRunningHintAnimate = new ActionRunSequence(this, new ActionRun[] { frame.GetComponent<FrameHintCard>().CreateFadeInOutAction(2, 0.8f),
                new ActionRunCallFunc(this, delegate {
                    mRunningHintAnimate = null;
                    DestroyObjectsAndClear(mHintObjects);
                    if (doneCallback != null)
                    {
                        doneCallback();
                    }
                })});
            mRunningHintAnimate.Run();
        }
        else
        {
            game.buttonDraw.GetComponent<Animator>().Play("Highlight", game.buttonDraw.GetComponent<Animator>().GetLayerIndex("Base Layer"), 0f);
        }
    }

    /// <summary>
    /// Destroys every object in the list, then empties the list.
    /// </summary>
    void DestroyObjectsAndClear(List<GameObject> objList)
    {
        foreach (GameObject obj in objList)
        {
            UnityEngine.Object.Destroy(obj);
        }
        objList.Clear();
    }

    /// <summary>
    /// Shakes the given cards and puts them down once every shake has ended. A copy of the list is
    /// kept because the caller clears mTouchingCards before the shakes finish; the shakes
    /// themselves are started from mTouchingCards, which is what callers pass.
    /// </summary>
    void ShakeCards(List<GameObject> cards)
    {
        List<GameObject> cardsToShake = new List<GameObject>(cards);
        TakeUpCards(cardsToShake);

        int counter = 0;
        foreach (GameObject cardObj in mTouchingCards)
        {
            cardObj.GetComponent<CardController>().Shake(delegate
            {
                counter++;
                if (counter == cardsToShake.Count)
                {
                    // animation completed
                    this.PutDownCards(cardsToShake);
                }
            });
        }
        SoundManager.GetInstance().PlayAudio(6, "auto_move_fail");
    }
    /// <summary>
    /// 10秒之后自动提示
    /// </summary>
    public void CountDownAutoHint()
    {
        // Runs only with the auto_hint preference on. The cycle waits 10 s and shows a hint; when
        // that hint's animation reports done, it waits 0.5 s and shows the hint again. A hint
        // whose animation does not call back gets no repeat. ActionRunRepeat is given -1 as its
        // count, and CancelAutoHint is what stops it here.
        if (Prefs.Instance.GetBool("auto_hint"))
        {
            // Stops any earlier countdown so only one cycle runs.
            CancelAutoHint();

            // 10 秒的等待
            ActionRunWait wait1 = new ActionRunWait(this, 10);

            // 执行提示
            ActionRunCallFunc hintAction = new ActionRunCallFunc(this, delegate
            {
                GiveHint(delegate
                {
                    // 再次提示
                    ActionRunWait wait2 = new ActionRunWait(this, 0.5f);

                    ActionRunCallFunc hintAction2 = new ActionRunCallFunc(this, delegate
                    {
                        GiveHint(null);
                    });

                    this.mCountDownToAutoHintVice = new ActionRunSequence(this, new ActionRun[] { wait2, hintAction2 });
                    this.mCountDownToAutoHintVice.Run();
                });
            });

            // 循环播放提示动画
            mCountDownToAutoHint = new ActionRunRepeat(this, new ActionRunSequence(this, new ActionRun[] { wait1, hintAction }), -1);
            mCountDownToAutoHint.Run();
        }
    }

    /// <summary>
    /// Stops a playing hint and destroys its copies; the card objects themselves are not touched.
    /// </summary>
    void StopHintingAnimate()
    {
        if (mRunningHintAnimate != null)
        {
            mRunningHintAnimate.Stop();
            mRunningHintAnimate = null;
            DestroyObjectsAndClear(mHintObjects);
        }
    }

    /// <summary>
    /// Stops both the main countdown and a pending second hint.
    /// </summary>
    public void CancelAutoHint()
    {
        if (mCountDownToAutoHint != null)
        {
            mCountDownToAutoHint.Stop();
            mCountDownToAutoHint = null;
        }

        if (mCountDownToAutoHintVice != null)
        {
            mCountDownToAutoHintVice.Stop();
            mCountDownToAutoHintVice = null;
        }
    }

    /// <summary>
    /// Takes only the first operation from GenerateHints and animates it: kings and pairs come as
    /// ELIMINATE, a draw as DRAW. Returns false and shows a message when there is none.
    /// </summary>
    public bool GiveHint(System.Action doneCallback = null)
    {
        var iter = GenerateHints().GetEnumerator();
        if (iter.MoveNext())
        {
            switch (iter.Current.type)
            {
                case Operation.Type.ELIMINATE:
                    AnimateHintMove((MoveData)iter.Current.data, doneCallback);
                    break;
                case Operation.Type.DRAW:
                    AnimateHintDraw((DrawData)iter.Current.data, doneCallback);
                    break;
            }
            return true;
        }
        else
        {
            string msg = "It's a dead end. Use magic stick instead.";
            print(msg);
            DebugUtils.ShowMsgForAWhile(msg, 5.0f);
            return false;
        }
    }

    /// <summary>
    /// Eliminations take a stock card only from its top, so row 0 of stock column 0 means the stock
    /// held a single card. Callers then refresh the draw button.
    /// </summary>
    bool RemoveDeck0LastCard(CardPosition fromPosition, CardPosition toPosition)
    {
        if ((fromPosition.containerType == ContainerType.DECK)
            && (fromPosition.col == 0)
            && (fromPosition.row == 0))
        {
            return true;
        }

        if ((toPosition.containerType == ContainerType.DECK)
            && (toPosition.col == 0)
            && (toPosition.row == 0))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Drop handling. OkMove flies the held card onto the target and removes both cards.
    /// ErrorNotMovable only returns the held cards. Any other error returns them and shakes the
    /// target card in their place.
    /// </summary>
    void AttemptMove(CardPosition fromPosition, CardPosition toPosition)
    {
        var moveResult = TestMove(fromPosition, toPosition);
        print("move rescode = " + moveResult);
        if (MoveResultCode.OkMove == moveResult)
        {
            FireEvent(EventType.ConcatCardBegin, new MoveData(fromPosition, toPosition));
            Move(fromPosition, toPosition, animDoneCallback: () =>
            {
                EliminateCards(fromPosition, toPosition, fromPosition != toPosition);

                if (RemoveDeck0LastCard(fromPosition, toPosition))
                {
                    UpdateButtonDrawState();
                }
            });
        }
        else if (MoveResultCode.ErrorNotMovable == moveResult)
        {
            MoveCardsback();
        }
        else
        {
            this.MoveCardsback();

            // 消除出现问题，先让被移动的卡片归位，然后要抖动目的地卡片
            GameObject dstCard = this.GetGameObjectWithCardId(this[toPosition].id);
            mTouchingCards.RemoveAt(0);  // 该行不会删除容器中区分顺序的卡片，那些仍然存在，只是原先是用来挪动的，现在被抖动卡替换了
            mTouchingCards.Add(dstCard);

            ShakeCards(mTouchingCards);
        }
    }

    /// <summary>
    /// Judges a pairing. The same position passes, as for a lone card. A covered or face-down
    /// target fails, and so does an empty target column. Otherwise the source run's last card and
    /// the target column's top card must have cardNumber values that sum to 11. With
    /// isOneKeyWinCheating, every test passes.
    /// </summary>
    MoveResultCode TestMove(CardPosition fromPosition, CardPosition toPosition, int maxCardCount = 65535)
    {
        if (!game.isOneKeyWinCheating)
        {
            if (fromPosition != toPosition)
            {
                int targetId = this[toPosition].id;
                if (!IsCardMovable(targetId))
                {
                    return MoveResultCode.ErrorNotMovable;
                }
            }

            if (fromPosition == toPosition)
            {
                return MoveResultCode.OkMove;
            }

            List<CardModel> fromCards = RetrieveCardList(fromPosition, maxCardCount);
            List<CardModel> toCards = this[new ColumnPosition(toPosition)];

            if (toCards.Count == 0)
            {
                return MoveResultCode.ErrorCardToEmpty;
            }
            // Example: cardNumber 3 and 8 sum to 11 and pass; 3 and 9 give ErrorWrongSum.
            if ((fromCards[fromCards.Count - 1].cardNumber + toCards[toCards.Count - 1].cardNumber) != 11)
            {
                return MoveResultCode.ErrorWrongSum;
            }
        }

        return MoveResultCode.OkMove;
    }

    /// <summary>
    /// Checks whether a column ends in 13 face-up cards that step by one, sharing one suit color,
    /// and also one suit in FIVE_RUNS. Only startPosition's column matters, not its row. With
    /// isOneKeyWinCheating, exactly 13 cards suffice.
    /// </summary>
    public bool Collectable(CardPosition startPosition)
    {
        int col = startPosition.col;
        var collectObjList = mCards[(int)startPosition.containerType][col];
        if (game.isOneKeyWinCheating)
        {
            return collectObjList.Count == 13;
        }

        int startRow = collectObjList.Count - 1;
        int numCards = startRow + 1;
        print("there are " + numCards + "cards");
        if (startRow < 12)
        {
            return false;
        }
        print("collectObjList count = " + collectObjList.Count);
        // Each step compares the card at startRow with the one beneath it. The card beneath must
        // be one higher, as a 5 lying on a 6.
        for (int i = 0; i < 12; ++i)
        {
            print("start row = " + startRow);
            CardModel prev = collectObjList[startRow--];
            CardModel next = collectObjList[startRow];
            if (next.frontIsShown == false)
            {
                return false;
            }
            if (next.cardNumber - prev.cardNumber != 1)
            {
                return false;
            }
            if (next.suitColor != prev.suitColor)
            {
                return false;
            }
            if (curGameMode == GameMode.FIVE_RUNS && next.suit != prev.suit)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Keeps the new foundation pile above the previous one in depth. Each card of pile
    /// collectingPos takes the x and y of that pile's 13th card, and its z steps down from the
    /// previous pile's 13th card. Both piles need 13 cards.
    /// </summary>
    void takeUpCollectCards()
    {
        if (collectingPos > 0)
        {
            List<GameObject> foundation = GetGameObjectListFromPos(
                new CardPosition(ContainerType.FOUNDATION, collectingPos, 0));
            List<GameObject> foundationLast = GetGameObjectListFromPos(
                new CardPosition(ContainerType.FOUNDATION, collectingPos - 1, 0));
            Vector3 first = foundation[12].GetComponent<CardController>().transform.position;
            Vector3 last = foundationLast[12].GetComponent<CardController>().transform.position;
            for (int i = 0; i < 13; i++)
            {
                foundation[i].GetComponent<CardController>().transform.position =
                    new Vector3(first.x, first.y, last.z - this.mCardThickness * i);
            }
        }
    }

    /// <summary>
    /// Raises the tenth card of deck column drawingPos just above the tenth card of column
    /// drawingPos - 1; both columns need at least ten cards.
    /// </summary>
    void takeUpDrawbackCards()
    {
        if (drawingPos > 0)
        {
            List<GameObject> deck = GetGameObjectListFromPos(new CardPosition(ContainerType.DECK, drawingPos, 0));
            List<GameObject> deckLast = GetGameObjectListFromPos(new CardPosition(ContainerType.DECK, drawingPos - 1, 0));
            Vector3 first = deck[9].GetComponent<CardController>().transform.position;
            Vector3 last = deckLast[9].GetComponent<CardController>().transform.position;
            deck[9].GetComponent<CardController>().transform.position =
                new Vector3(first.x, first.y, last.z - this.mCardThickness);
        }
    }

    /// <summary>
    /// Starts the collect animation and records a COLLECT. Collecting has already moved the 13
    /// models, so the recorded rows describe the board after the move. collectingPos still names
    /// the filled pile because it advances only when the animation ends.
    /// </summary>
    public void CollectingCards(CardPosition startPosition)
    {
        int col = startPosition.col;

        print(collectingPos);
        Collecting(col, collectingPos);

        print("before collect, there are " + mHistoryOperations.Count + " operations");
        CardPosition pos = new CardPosition(
            ContainerType.TABLEAU,
            col,
            mCards[(int)ContainerType.TABLEAU][col].Count - 1);
        CardPosition dest = new CardPosition(
            ContainerType.FOUNDATION,
            collectingPos,
            mCards[(int)ContainerType.FOUNDATION][collectingPos].Count);
        mHistoryOperations.Push(new Operation(Operation.Type.COLLECT, new MoveData(pos, dest)));
    }

    /// <summary>
    /// Among the candidates from GetTestOverlappedObjects, keeps those whose bounds overlap the
    /// card and that lie in another column, and returns the one nearest in x and y. Returns null
    /// when none overlaps.
    /// </summary>
    GameObject FindNearestOverlappedObjBelow(GameObject card)
    {
        GameObject hitObj = null;

        CardController cardController = card.GetComponent<CardController>();
        Collider2D collider2D = card.GetComponent<Collider2D>();

        ColumnPosition colPosition = new ColumnPosition(GetCardPositionById(cardController.data.id));

        foreach (GameObject obj in GetTestOverlappedObjects(cardController))
        {
            Collider2D colliderTest = obj.GetComponent<Collider2D>();
            CardController ccTest = obj.GetComponent<CardController>();
            ColumnPosition colPositionTest;

            if (ccTest)
            {
                colPositionTest = new ColumnPosition(GetCardPositionById(ccTest.data.id));
            }
            else
            {
                // Empty slot bases carry no CardController, so their column comes from the
                // object's name.
                colPositionTest = GetCardBaseColPosition(obj);
            }

            if (IsOverlapped(collider2D, colliderTest)
                && colPosition != colPositionTest)
            {
                if (hitObj == null)
                {
                    hitObj = obj;
                }
                else
                {
                    float distance1 = Vector2.Distance(
                        new Vector2(hitObj.transform.position.x, hitObj.transform.position.y),
                        new Vector2(card.transform.position.x, card.transform.position.y)
                    );
                    float distance2 = Vector2.Distance(
                        new Vector2(obj.transform.position.x, obj.transform.position.y),
                        new Vector2(card.transform.position.x, card.transform.position.y)
                    );
                    if (distance1 > distance2)
                    {
                        hitObj = obj;
                    }
                }
            }
        }
        return hitObj;
    }

    /// <summary>
    /// Compares the two collider bounds as rectangles in x and y; z is dropped.
    /// </summary>
    bool IsOverlapped(Collider2D coll1, Collider2D coll2)
    {
        Bounds b1 = coll1.bounds;
        Bounds b2 = coll2.bounds;

        Rect rect1 = new Rect(b1.center, b1.size);
        Rect rect2 = new Rect(b2.center, b2.size);
        return rect1.Overlaps(rect2);
    }

    /// <summary>
    /// Candidates are each tableau slot's card (or its base when empty), plus the stock top and
    /// waste top when present. The array is sized to exactly that count.
    /// </summary>
    GameObject[] GetTestOverlappedObjects(CardController card)
    {
        List<CardModel>[] tableau = this[ContainerType.TABLEAU];
        List<CardModel>[] deck = this[ContainerType.DECK];
        GameObject[] objs = new GameObject[
            tableau.Length + (deck[0].Count > 0 ? 1 : 0) + (deck[1].Count > 0 ? 1 : 0)
        ];
        int i = 0;

        for (int t = 0; t < tableau.Length; ++t)
        {
            if (tableau[t].Count > 0)
            {
                CardModel lastCard = tableau[t][0];
                objs[i++] = GetGameObjectWithCardId(lastCard.id);
            }
            else
            {
                objs[i++] = GetGameObjectAtColBase(new ColumnPosition(ContainerType.TABLEAU, t));
            }
        }
        if (deck[0].Count > 0)
        {
            CardModel lastCard = deck[0][deck[0].Count - 1];
            objs[i++] = GetGameObjectWithCardId(lastCard.id);
        }
        if (deck[1].Count > 0)
        {
            CardModel lastCard = deck[1][deck[1].Count - 1];
            objs[i++] = GetGameObjectWithCardId(lastCard.id);
        }
        return objs;
    }

    /// <summary>
    /// Picks the next auto-collect step in three tiers: a tableau top card that goes to the
    /// foundation, then a deck card that goes to the foundation, then a deck card that goes to the
    /// tableau. A usable deck card other than the waste top yields a DRAW instead of the move.
    /// Returns null when nothing applies.
    /// </summary>
    Operation GenerateCollectOp()
    {
        List<CardModel>[] tableau = this[ContainerType.TABLEAU];
        List<CardModel>[] deck = this[ContainerType.DECK];

        // 1：先来结算 Tableau 中的牌
        for (int i = 0; i < tableau.Length; ++i)
        {
            if (tableau[i].Count > 0)
            {
                CardPosition pos = new CardPosition(ContainerType.TABLEAU, i, tableau[i].Count - 1);
                Operation operation = null;
                operation = TryGenerateConcatOperation(pos, ContainerType.FOUNDATION);
                if (operation != null)
                {
                    return operation;
                }
            }
        }

        // 2：再看 deck 中的牌能否结算
        foreach (var id in GetValidOprandsFromDeck())
        {
            CardPosition pos = GetCardPositionById(id);
            Operation operation = null;
            operation = TryGenerateConcatOperation(pos, ContainerType.FOUNDATION, 1);

            if (operation != null)
            {
                if (pos.col == 1 && pos.row == deck[pos.col].Count - 1)
                {
                    return operation;
                }
                else
                {
                    // Draw size is min(maxDrawCount, stock size), or 0 with an empty stock; for
                    // example, a draw of 3 with 2 cards left gives 2.
                    return new Operation(Operation.Type.DRAW, new DrawData(deck[0].Count == 0 ? 0 : Math.Min(maxDrawCount, deck[0].Count)));
                }
            }
        }

        // 3：和上面逻辑一样，目标换成 Tableau
        foreach (var id in GetValidOprandsFromDeck())
        {
            CardPosition pos = GetCardPositionById(id);
            Operation operation = null;
            operation = TryGenerateConcatOperation(pos, ContainerType.TABLEAU, 1);

            if (operation != null)
            {
                if (pos.col == 1 && pos.row == deck[pos.col].Count - 1)
                {
                    return operation;
                }
                else
                {
                    return new Operation(Operation.Type.DRAW, new DrawData(deck[0].Count == 0 ? 0 : Math.Min(maxDrawCount, deck[0].Count)));
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Auto-collect driver. It performs one step from GenerateCollectOp and calls itself from that
    /// step's done callback, recording each step, until the board is finished or no step is found.
    /// </summary>
    void CollectLoop()
    {
        if (!isFinished)
        {
            Operation op = GenerateCollectOp();
            if (op != null)
            {
                switch (op.type)
                {
                    // DrawCardBegin carries the DrawData, but ConcatCardBegin carries the whole
                    // Operation while ConcatCardEnd carries only its MoveData.
                    case Operation.Type.CONCAT:
                        MoveData moveData = op.data as MoveData;
                        mIsRunningAnimate = true;

                        FireEvent(EventType.ConcatCardBegin, op);
                        Move(moveData.fromPosition, moveData.toPosition, animDoneCallback: () =>
                        {
                            mIsRunningAnimate = false;

                            mHistoryOperations.Push(op);
                            FireEvent(EventType.ConcatCardEnd, moveData);

                            CollectLoop();
                        });
                        break;
                    case Operation.Type.DRAW:
                        DrawData drawData = op.data as DrawData;
                        mIsRunningAnimate = true;

                        FireEvent(EventType.DrawCardBegin, drawData);
                        Draw(drawData.drawCount, animDoneCallback: () =>
                                {
                                    mIsRunningAnimate = false;

                                    mHistoryOperations.Push(op);
                                    FireEvent(EventType.DrawCardEnd, drawData);
                                    CollectLoop();
                                }
                        );

                        break;
                }
            }
        }
    }

    /// <summary>
    /// Any playing hint stops before the state changes to AutoCollecting.
    /// </summary>
    public void AutoCollect()
    {
        StopHintingAnimate();
        mCurrentState = State.AutoCollecting;

        CollectLoop();
    }

    /// <summary>
    /// Point the magic stick trail flies to, at the taken-up depth. Tableau cards are hit near
    /// their top edge, half the back padding below it. Stock cards are hit at their center. The
    /// last two cards of another deck column are hit left of center, and every other card at its
    /// center. With 7 cards in such a column, rows 5 and 6 get the left point.
    /// </summary>
    Vector3 GetHitPoint(CardPosition cardPos, GameObject cardObj)
    {
        var sr = cardObj.GetComponent<CardController>().spriteRenderer;
        Vector3 pos = cardObj.transform.position;
        Vector2 size = sr.size;

        if (cardPos.containerType == ContainerType.TABLEAU)
        {
            return new Vector3(pos.x,
                pos.y + size.y * 0.5f - tableauVertPaddingBack * 0.5f,
                takenUpCardPositionZ);
        }

        else
        {
            var container = this[cardPos.containerType];
            if (cardPos.col == 0)
            {
                return new Vector3(pos.x, pos.y, takenUpCardPositionZ);
            }

            if (cardPos.row >= container[cardPos.col].Count + 1 - mFrontFacingCardAtDeckCount
                && cardPos.row < container[cardPos.col].Count)
            {
                return new Vector3(pos.x - size.x * 0.5f + deckHorzPadding * 0.5f,
                    pos.y, takenUpCardPositionZ);
            }

            return new Vector3(pos.x, pos.y, takenUpCardPositionZ);
        }
    }

    /// <summary>
    /// Searches for a card to relocate with the magic stick. Pass one tries face-down tableau
    /// cards; pass two, run only when pass one finds nothing, tries cards that are not movable. In
    /// both passes a candidate needs a concat target from TryGenerateConcatOperation. The lowest
    /// cardNumber wins, with the first one found kept on ties.
    /// </summary>
    public bool FindMagicStickOperation(out CardPosition? originPosition, out CardPosition? targetPosition)
    {
        originPosition = targetPosition = new CardPosition?();

        var tableau = this[ContainerType.TABLEAU];
        var deck = this[ContainerType.DECK];

        for (int i = 0; i < tableau.Length; i++)
        {
            for (int j = 0; j < tableau[i].Count; j++)
            {
                if (!tableau[i][j].frontIsShown)
                {
                    var pos = new CardPosition(ContainerType.TABLEAU, i, j);
                    var operation = TryGenerateConcatOperation(pos, ContainerType.TABLEAU, 1);
                    if (operation != null)
                    {
                        // The card under the target is checked, for color in THREE_RUNS and for
                        // suit in FIVE_RUNS, only when the target row is above zero.
                        int targetRow = ((MoveData)operation.data).toPosition.row - 1;
                        if (targetRow >= 0)
                        {
                            int originLastCardsuitColor = (int)tableau[((MoveData)operation.data).fromPosition.col][((MoveData)operation.data).fromPosition.row].suitColor;
                            int targetLastCardsuitColor = (int)tableau[((MoveData)operation.data).toPosition.col][targetRow].suitColor;
                            int originLastCardsuits = (int)tableau[((MoveData)operation.data).fromPosition.col][((MoveData)operation.data).fromPosition.row].suit;
                            int targetLastCardsuits = (int)tableau[((MoveData)operation.data).toPosition.col][targetRow].suit;
                            if (curGameMode == GameMode.THREE_RUNS && originLastCardsuitColor != targetLastCardsuitColor)
                            {
                                continue;
                            }
                            if (curGameMode == GameMode.FIVE_RUNS && originLastCardsuits != targetLastCardsuits)
                            {
                                continue;
                            }
                        }
                        if (originPosition == null || this[originPosition.Value].cardNumber > tableau[i][j].cardNumber)
                        {
                            originPosition = new CardPosition(ContainerType.TABLEAU, i, j);
                            targetPosition = ((MoveData)operation.data).toPosition;
                        }
                    }
                }
            }
        }
        // The second pass runs only when the first found nothing.
        if (!originPosition.HasValue || !targetPosition.HasValue)
        {
            for (int i = 0; i < tableau.Length; i++)
            {
                for (int j = 0; j < tableau[i].Count; j++)
                {
                    int cardId = tableau[i][j].id;
                    if (!IsCardMovable(cardId))
                    {
                        var pos = new CardPosition(ContainerType.TABLEAU, i, j);
                        var operation = TryGenerateConcatOperation(pos, ContainerType.TABLEAU, 1);
                        if (operation != null)
                        {
                            int targetRow = ((MoveData)operation.data).toPosition.row - 1;
                            if (targetRow >= 0)
                            {
                                int originLastCardsuitColor = (int)tableau[((MoveData)operation.data).fromPosition.col][((MoveData)operation.data).fromPosition.row].suitColor;
                                int targetLastCardsuitColor = (int)tableau[((MoveData)operation.data).toPosition.col][targetRow].suitColor;
                                int originLastCardsuits = (int)tableau[((MoveData)operation.data).fromPosition.col][((MoveData)operation.data).fromPosition.row].suit;
                                int targetLastCardsuits = (int)tableau[((MoveData)operation.data).toPosition.col][targetRow].suit;
                                if (curGameMode == GameMode.THREE_RUNS && originLastCardsuitColor != targetLastCardsuitColor)
                                {
                                    continue;
                                }
                                if (curGameMode == GameMode.FIVE_RUNS && originLastCardsuits != targetLastCardsuits)
                                {
                                    continue;
                                }
                            }
                            if (originPosition == null || this[originPosition.Value].cardNumber > tableau[i][j].cardNumber)
                            {
                                originPosition = new CardPosition(ContainerType.TABLEAU, i, j);
                                targetPosition = ((MoveData)operation.data).toPosition;
                            }
                        }
                    }
                }
            }
        }
        return originPosition.HasValue && targetPosition.HasValue;
    }

    /// <summary>
    /// 使用法术杖
    /// </summary>
    /// <param name="cheatOriginPosition">移动目标的原位置</param>
    /// <param name="cheatTargetPosition">移动目标的目的地位置</param>
    public void UseMagicStick(CardPosition cheatOriginPosition, CardPosition cheatTargetPosition)
    {
        // Relocates a card outside the normal rules. The model changes first. A trail then flies
        // from the stick button to the card, the card flips if it is face down and moves to its
        // new slot, and the origin column is resettled. History is cleared at the end, so this
        // move cannot be undone.
        StopHintingAnimate();

        AppUtils.UACTrackEvent("solitaire_items_use", 3);

        // 确定卡片的逻辑顺序
        this[cheatTargetPosition.containerType][cheatTargetPosition.col].Add(this[cheatOriginPosition]);
        // The target column gets the card before it leaves the origin, so cheatTargetPosition must
        // name the row the card now occupies, which the next lookups read.
        this[cheatOriginPosition.containerType][cheatOriginPosition.col].RemoveAt(cheatOriginPosition.row);

        // 移动视觉对象，设定动画坐标
        // 辅助元素 magic stick
        string objPath = mLeftHand ? "ButtonMagicStickLeft" : "ButtonMagicStick";
        Vector3 stickPos = GameObject.Find(objPath).transform.position;
        stickPos = new Vector3(stickPos.x, stickPos.y, -5);

        GameObject cardObj = this.GetGameObjectWithCardId(this[cheatTargetPosition].id);

        // The hit point comes from the card's current spot, because the object has not moved yet.
        Vector3 hitPoint = GetHitPoint(cheatOriginPosition, cardObj);
        GameObject trail = UnityEngine.Object.Instantiate<GameObject>(Resources.Load<GameObject>("Prefabs/Effects/Trail"), stickPos, new Quaternion());
        ActionRunMoveTo moveTrail = new ActionRunMoveTo(this, trail.transform, hitPoint, 1.0f);
        moveTrail.interpolator = Mathfx.Hermite;

        ActionRunCallFunc stopTrailAction = new ActionRunCallFunc(this, delegate
        {
            // 移动完成之后让粒子关闭生成
            trail.GetComponent<ParticleSystem>().Stop();
        });

        ActionRun flip = cardObj.GetComponent<CardController>().CreateFlipAction(false, 0.25f);

        Vector3 dest = GetCardTargetWorldPosition(cheatTargetPosition);
        float delay = Vector3.Distance(cardObj.transform.position, dest) / kMoveMagicStickCardsSpeed;
        ActionRunMoveTo moveToAction = new ActionRunMoveTo(this, cardObj.transform, dest, delay);
        var cardList = new List<GameObject>();
        cardList.Add(cardObj);
        // The card is raised while it flies and snapped to its model position on arrival.
        moveToAction.startCallback = delegate(ActionRun a)
        {
            TakeUpCards(cardList);
        };
        moveToAction.doneCallback = delegate(ActionRun a)
        {
            PutDownCards(cardList);
        };

        ActionRun seq;
        if (cardObj.GetComponent<CardController>().frontShown)
        {
            seq = new ActionRunSequence(this, new ActionRun[] { moveTrail, moveToAction });
        }
        else
        {
            seq = new ActionRunSequence(this, new ActionRun[] { moveTrail, flip, moveToAction });
        }
        seq.Run();
        mIsRunningAnimate = true;
        FireEvent(EventType.ConcatCardUsingMagicStickBegin, cheatOriginPosition);

        seq.doneCallback = delegate(ActionRun action)
        {
            UnityEngine.Object.Destroy(trail);
            mIsRunningAnimate = false;
            // Cards left in the origin column glide to their new positions.
            FixCol(new ColumnPosition(cheatOriginPosition), 0);
            FireEvent(EventType.ConcatCardUsingMagicStickEnd, cheatOriginPosition);

            // clear op history after using magic stick
            mHistoryOperations.Clear();
        };
    }

    /// <summary>
    /// Raises cards to the taken-up depth, each card 0.02 lower in z than the one before, keeping x
    /// and y.
    /// </summary>
    void TakeUpCards(List<GameObject> cards)
    {
        for (int i = 0; i < cards.Count; i++)
        {
            cards[i].transform.position = new Vector3(
                cards[i].transform.position.x,
                cards[i].transform.position.y,
                takenUpCardPositionZ - i * mCardThickness);
        }
    }

    /// <summary>
    /// Snaps each card to the slot position of its current model location, so it must run after the
    /// model has changed.
    /// </summary>
    void PutDownCards(List<GameObject> cards)
    {
        for (int i = 0; i < cards.Count; i++)
        {
            CardPosition pos = GetCardPositionById(cards[i].GetComponent<CardController>().data.id);
            cards[i].transform.position = GetCardTargetWorldPosition(pos);
        }
    }

    /// <summary>
    /// Animates rows minRow to maxRow of a column to their slot positions at 10 units/s; a card 2
    /// units off takes 0.2 s. No callback is attached, so nothing waits for these moves.
    /// </summary>
    void FixCol(ColumnPosition col, int minRow, int maxRow = 255)
    {
        var cards = this[col];
        for (int i = minRow; i < cards.Count && i <= maxRow; i++)
        {
            CardPosition pos = new CardPosition(col.containerType, col.col, i);
            GameObject obj = GetGameObjectWithCardId(this[pos].id);
            Vector3 dest = GetCardTargetWorldPosition(pos);
            float delay = Vector3.Distance(obj.transform.position, dest) / kFixColSpeed;
            ActionRunMoveTo moveToAction = new ActionRunMoveTo(this, obj.transform, dest, delay);
            moveToAction.Run();
        }
    }

    /// <summary>
    /// Moves the top drawCount stock cards to the waste in the model at once, then animates each
    /// card over 0.2 s, keeping its raised depth until all have landed. drawCount must not exceed
    /// the stock size, because GetRange requires it.
    /// </summary>
    void Draw(int drawCount, bool isReversed = false, System.Action animDoneCallback = null)
    {
        var stockObjs = this.GetGameObjectListFromPos(new CardPosition(ContainerType.DECK, 0, 0));

        /// 获得待抽取的卡片
        List<GameObject> drawObjList = stockObjs.GetRange(stockObjs.Count - drawCount, drawCount);

        /// 游戏模型
        List<CardModel> deck0Card = mCards[(int)ContainerType.DECK][0];
        List<CardModel> deck1Card = mCards[(int)ContainerType.DECK][1];

        /// 将卡片从 Deck[0] 转移到 Deck[1]
        List<CardModel> drawables = deck0Card.GetRange(deck0Card.Count - drawCount, drawCount);
        deck1Card.AddRange(drawables);
        // isReversed reverses the whole waste after the append, not only the drawn cards. When
        // undoing a Draw2 with an empty waste, this restores the old order: waste [a, b, c]
        // becomes stock [c, b, a] in Draw2, and the undo brings back [a, b, c].
        if (isReversed) deck1Card.Reverse();
        deck0Card.RemoveRange(deck0Card.Count - drawCount, drawCount);

        int cardCount = drawObjList.Count;

        TakeUpCards(drawObjList);

        ActionRun.StartCallback startCallback = delegate(ActionRun action)
        {
            GameObject cardObj = (action as ActionRunMoveTo).targetComponent.gameObject;
        };

        ActionRun.DoneCallback doneCallback = delegate(ActionRun action)
        {
            cardCount--;
            if (cardCount == 0)
            {
                PutDownCards(drawObjList);
                if (animDoneCallback != null)
                {
                    animDoneCallback();
                }
            }
        };

        for (int i = 0; i < drawObjList.Count; i++)
        {
            CardPosition pos = this.GetCardPositionById(drawObjList[i].GetComponent<CardController>().data.id);
            Vector3 dest = this.GetCardTargetWorldPosition(pos);
            dest = new Vector3(dest.x, dest.y, drawObjList[i].transform.position.z);
            const float duration = 0.2f;
            ActionRun moveToAction = new ActionRunMoveTo(this, drawObjList[i].transform,
                                                         dest, duration);

            // When reversing, every card except the last one in the list flips after its move.
            if (isReversed && i != drawObjList.Count - 1)
            {
                ActionRun flip = drawObjList[i].GetComponent<CardController>().CreateFlipAction(
                    isReversed: false, duration: duration);
                ActionRunSequence seq = new ActionRunSequence(this, new ActionRun[] { moveToAction, flip });
                seq.doneCallback = doneCallback;
                seq.Run();
            }
            else
            {
                moveToAction.startCallback = startCallback;
                moveToAction.doneCallback = doneCallback;
                moveToAction.Run();
            }
        }

        // With no card to move no action calls back, so the callback runs at once.
        if (drawObjList.Count == 0 && animDoneCallback != null)
        {
            animDoneCallback();
        }
    }

    /// <summary>
    /// Moves the entire waste back to the stock. The model appends the waste to the stock and then
    /// reverses the whole stock; the list length, not drawCount, decides which cards move.
    /// </summary>
    void DrawBackToLeft(int drawCount, bool isReversed = false, System.Action animDoneCallback = null)
    {
        var wasteObjs = this.GetGameObjectListFromPos(new CardPosition(ContainerType.DECK, 1, 0));

        /// 获得待抽取的卡片
        List<GameObject> drawObjList = wasteObjs.GetRange(0, wasteObjs.Count);

        /// 游戏模型
        List<CardModel> deck1Card = mCards[(int)ContainerType.DECK][1];
        List<CardModel> deck0Card = mCards[(int)ContainerType.DECK][0];

        /// 将卡片从 Deck[1] 转移回 Deck[0]
        List<CardModel> drawables = deck1Card.GetRange(0, deck1Card.Count);
        deck0Card.AddRange(drawables);
        // With an empty stock beforehand, waste [a, b, c] becomes stock [c, b, a], so the old
        // waste bottom ends up on top.
        deck0Card.Reverse();
        deck1Card.RemoveRange(0, deck1Card.Count);

        int cardCount = drawObjList.Count;

        TakeUpCards(drawObjList);

        ActionRun.StartCallback startCallback = delegate(ActionRun action)
        {
            GameObject cardObj = (action as ActionRunMoveTo).targetComponent.gameObject;
        };

        ActionRun.DoneCallback doneCallback = delegate(ActionRun action)
        {
            cardCount--;
            if (cardCount == 0)
            {
                PutDownCards(drawObjList);
                if (animDoneCallback != null)
                {
                    animDoneCallback();
                }
            }
        };

        float before = 0.05f;
        float after = 0.2f;
        int cardnum = drawObjList.Count;
        for (int i = drawObjList.Count - 1; i >= 0; i--)
        {
            CardPosition pos = this.GetCardPositionById(drawObjList[i].GetComponent<CardController>().data.id);
            Vector3 dest = this.GetCardTargetWorldPosition(pos);
            Vector3 middle = new Vector3(dest.x, dest.y, drawObjList[i].transform.position.z);
            middle.x += (drawObjList[i].transform.position.x - dest.x) / 2;
            ActionRun moveToAction1 = new ActionRunMoveTo(this, drawObjList[i].transform,
                                                         middle, after / 2);
            ActionRun moveToAction2 = new ActionRunMoveTo(this, drawObjList[i].transform,
                                                         dest, after / 2);

            ActionRun flip = drawObjList[i].GetComponent<CardController>().CreateFlipAction(
                    isReversed: false, duration: after);

            // Starts are staggered: card i waits 0.05 × (count - i + 1) s, so with 3 cards the top
            // one waits 0.1 s, then 0.15 s and 0.2 s. Each card then moves halfway while growing
            // to scale 1.4, finishes while shrinking back to 1.0, and flips during those 0.2 s.
            ActionRunWait bestWait = new ActionRunWait(this, before * (cardnum - i + 1));

            ActionRunScaleTo upScale = new ActionRunScaleTo(this, drawObjList[i].transform, new Vector3(1.4f, 1.4f), after / 2);
            ActionRunScaleTo downScale = new ActionRunScaleTo(this, drawObjList[i].transform, new Vector3(1.0f, 1.0f), after / 2);
            ActionRunSequence up = new ActionRunSequence(this, new ActionRun[] { new ActionRunSpawn(this, new ActionRun[] { moveToAction1, upScale}), new ActionRunSpawn(this, new ActionRun[] { moveToAction2, downScale})});
            ActionRunSequence back = new ActionRunSequence(this, new ActionRun[] { bestWait, new ActionRunSpawn(this, new ActionRun[] { up , flip}) });
            back.doneCallback = doneCallback;
            back.Run();
        }

        // An empty waste has no card to move, so the callback runs at once.
        if (cardnum == 0 && animDoneCallback != null)
        {
            animDoneCallback();
        }
    }

    /// <summary>
    /// Returns exactly one card, the waste top, to the stock over 0.2 s.
    /// </summary>
    void DrawBack(int drawCount, bool isReversed = true, System.Action animDoneCallback = null)
    {
        int cardCount = 1;
        int returnCount = 1;
        var wasteObjs = this.GetGameObjectListFromPos(new CardPosition(ContainerType.DECK, 1, 0));

        /// 获得待抽取的卡片
        List<GameObject> drawObjList = wasteObjs.GetRange(wasteObjs.Count - returnCount, returnCount);

        /// 游戏模型
        List<CardModel> deck1Card = mCards[(int)ContainerType.DECK][1];
        List<CardModel> deck0Card = mCards[(int)ContainerType.DECK][0];

        /// 将卡片从 Deck[1] 转移回 Deck[0]
        List<CardModel> drawables = deck1Card.GetRange(deck1Card.Count - returnCount, returnCount);
        deck0Card.AddRange(drawables);
        deck1Card.RemoveRange(deck1Card.Count - returnCount, returnCount);

        TakeUpCards(drawObjList);

        ActionRun.StartCallback startCallback = delegate(ActionRun action)
        {
            GameObject cardObj = (action as ActionRunMoveTo).targetComponent.gameObject;
        };

        ActionRun.DoneCallback doneCallback = delegate(ActionRun action)
        {
            cardCount--;
            if (cardCount == 0)
            {
                PutDownCards(drawObjList);
                if (animDoneCallback != null)
                {
                    animDoneCallback();
                }
            }
        };

        for (int i = 0; i < drawObjList.Count; i++)
        {
            CardPosition pos = this.GetCardPositionById(drawObjList[i].GetComponent<CardController>().data.id);
            Vector3 dest = this.GetCardTargetWorldPosition(pos);
            const float duration = 0.2f;
            ActionRun moveToAction = new ActionRunMoveTo(this, drawObjList[i].transform,
                                                         dest, duration);

            moveToAction.startCallback = startCallback;
            moveToAction.doneCallback = doneCallback;
            moveToAction.Run();
        }
    }

    /// <summary>
    /// Moves the top 13 cards of a tableau column to foundation pile collPos in the model at once,
    /// then animates them; the column must hold at least 13. When all have landed, it settles their
    /// depths, flips the newly exposed column top if it is face down, plays the pile effect,
    /// advances collectingPos and fires Collect.
    /// </summary>
    void Collecting(int cCol, int collPos, System.Action animDoneCallback = null)
    {
        int fullSetCount = 13; // 一组完整的牌的张数
        mIsRunningAnimate = true;

        var columnObjs = this.GetGameObjectListFromPos(new CardPosition(ContainerType.TABLEAU, cCol, 0));

        /// 获得待抽取的卡片
        List<GameObject> drawObjList = columnObjs.GetRange(columnObjs.Count - fullSetCount, fullSetCount);

        /// 游戏模型
        List<CardModel> tableauCards = mCards[(int)ContainerType.TABLEAU][cCol];
        List<CardModel> foundationCards = mCards[(int)ContainerType.FOUNDATION][collPos];

        /// 将卡片从 Tableau 转移到 Foundation
        List<CardModel> drawables = tableauCards.GetRange(tableauCards.Count - fullSetCount, fullSetCount);
        foundationCards.AddRange(drawables);
        tableauCards.RemoveRange(tableauCards.Count - fullSetCount, fullSetCount);

        int cardCount = drawObjList.Count;

        TakeUpCards(drawObjList);

        ActionRun.StartCallback startCallback = delegate(ActionRun action)
        {
            GameObject cardObj = (action as ActionRunMoveTo).targetComponent.gameObject;
        };

        ActionRun.DoneCallback doneCallback = delegate(ActionRun action)
        {
            cardCount--;
            if (cardCount == 0)
            {
                PutDownCards(drawObjList);
                if (animDoneCallback != null)
                {
                    animDoneCallback();
                }
                takeUpCollectCards();
                mIsRunningAnimate = false;

                var column = mCards[(int)ContainerType.TABLEAU][cCol];
                int columnSize = column.Count;

                if (columnSize >= 1)
                {
                    if (column[columnSize - 1].frontIsShown)
                    {
                        collectAndReveal = false;
                    }
                    else
                    {
                        CardPosition pos = new CardPosition(ContainerType.TABLEAU, cCol, columnSize - 1);
                        Flip(pos);
                        collectAndReveal = true;
                    }
                }

                CardPosition position = new CardPosition(ContainerType.FOUNDATION, collectingPos, 0);
                GameObject cardBase = GetGameObjectAtColBase(new ColumnPosition(position));
                GameObject anim = UnityEngine.Object.Instantiate(
                    Resources.Load<GameObject>("Prefabs/Effects/pokereffect"), cardBase.transform.position, new Quaternion());

                var ps = anim.GetComponent<ParticleSystem>();
                // The effect object is destroyed once its duration plus its longest particle
                // lifetime has passed.
                UnityEngine.Object.Destroy(anim, ps.main.duration + ps.main.startLifetime.constantMax);
                collectingPos++;

                FireEvent(EventType.Collect);
            }
        };


        for (int i = 0; i < drawObjList.Count; i++)
        {
            CardPosition pos = this.GetCardPositionById(drawObjList[i].GetComponent<CardController>().data.id);
            Vector3 dest = this.GetCardTargetWorldPosition(pos);
            float delay = Vector3.Distance(drawObjList[i].transform.position, dest) / kDrawCardsSpeed;
            ActionRun moveToAction = new ActionRunMoveTo(this, drawObjList[i].transform, dest, delay);

            moveToAction.startCallback = startCallback;
            moveToAction.doneCallback = doneCallback;
            moveToAction.Run();
        }
    }

    /// <summary>
    /// Flips one card over 0.25 s; animDoneCallback runs when the flip ends.
    /// </summary>
    void Flip(CardPosition position, bool isReversed = false, System.Action animDoneCallback = null)
    {
        print("flip == " + position + "  reversed = " + isReversed);
        GameObject obj = GetGameObjectWithCardId(this[position].id);
        ActionRun flip = obj.GetComponent<CardController>().CreateFlipAction(isReversed, 0.25f);
        flip.doneCallback = delegate(ActionRun action)
        {
            if (animDoneCallback != null)
            {
                animDoneCallback();
            }
        };
        flip.Run();
    }

    /// <summary>
    /// 移动动画
    /// </summary>
    /// <param name="fromPosition">从哪张牌移动起飞</param>
    /// <param name="toPosition">移动到什么牌的位置</param>
    /// <param name="isReversed">是否反向移动，反向移动用于撤销</param>
    /// <param name="animDoneCallback">动画结束时候的回调</param>
    void Move(CardPosition fromPosition, CardPosition toPosition, bool isReversed = false, System.Action animDoneCallback = null)
    {
        // Animates the top card of the source column flying to the end of the target column. The
        // model is changed only long enough to compute the landing spot and is restored inside the
        // loop, so it is unchanged when Move returns. Callers change it afterwards, for example in
        // EliminateCards.
        ContainerType fromType = fromPosition.containerType;
        int fromCol = fromPosition.col;
        ContainerType toType = toPosition.containerType;
        int toCol = toPosition.col;
        var gobjList = this.GetGameObjectListFromPos(new CardPosition(fromType, fromCol, 0));
        // Only one card, the column's last, is carried.
        List<GameObject> moveObjList = gobjList.GetRange(gobjList.Count - 1, 1);

        var fromModels = mCards[(int)fromType][fromCol];
        var toModels = mCards[(int)toType][toCol];

        List<CardModel> moveList = fromModels.GetRange(fromModels.Count - 1, 1);
        toModels.AddRange(moveList);
        fromModels.RemoveRange(fromModels.Count - 1, 1);

        TakeUpCards(moveObjList);

        int cardCount = moveObjList.Count;
        ActionRun.DoneCallback doneCallback = delegate(ActionRun action)
        {
            cardCount--;
            if (cardCount == 0)
            {
                PutDownCards(moveObjList);
                if (animDoneCallback != null)
                {
                    animDoneCallback();
                }
            }
        };

        for (int i = 0; i < moveObjList.Count; i++)
        {
            CardPosition cardPos = this.GetCardPositionById(moveObjList[i].GetComponent<CardController>().data.id);
            Vector3 dest = this.GetCardTargetWorldPosition(cardPos);

            // The card keeps its raised depth in flight; PutDownCards sets the final z on arrival.
            dest = new Vector3(dest.x, dest.y, moveObjList[i].transform.position.z);

            toModels.RemoveRange(toModels.Count - 1, 1);
            fromModels.AddRange(moveList);

            float delay = Vector3.Distance(moveObjList[i].transform.position, dest) / kMoveCardsSpeed;
            ActionRun moveToAction = new ActionRunMoveTo(this, moveObjList[i].transform,
                                                         dest, delay);

            moveToAction.doneCallback = doneCallback;
            moveToAction.Run();
        }
    }

    /// <summary>
    /// Moves a card by concat rules. A column's last card tries the foundation first, and any card
    /// then tries the tableau. The move happens only when the operation found starts at this card.
    /// CONCAT_REVEAL also flips the card left underneath before the move is recorded.
    /// </summary>
    bool AutoMoveCard(int cardId)
    {
        CardPosition position = GetCardPositionById(cardId);
        Operation op = null;

        if (position.row == this[new ColumnPosition(position)].Count - 1)
        {
            op = TryGenerateConcatOperation(position, ContainerType.FOUNDATION);
        }

        if (op == null)
        {
            op = TryGenerateConcatOperation(position, ContainerType.TABLEAU);
        }

        if (op != null)
        {
            MoveData moveData = (MoveData)op.data;
            if (this[moveData.fromPosition].id == cardId)
            {
                print("auto move");
                if (op.type == Operation.Type.CONCAT)
                {
                    mIsRunningAnimate = true;

                    FireEvent(EventType.ConcatCardBegin, moveData);
                    Move(moveData.fromPosition, moveData.toPosition, animDoneCallback: () =>
                    {
                        mIsRunningAnimate = false;
                        mHistoryOperations.Push(new Operation(Operation.Type.CONCAT,
                                                              moveData));
                        FireEvent(EventType.ConcatCardEnd, moveData);
                    }
                    );
                }
                else if (op.type == Operation.Type.CONCAT_REVEAL)
                {
                    mIsRunningAnimate = true;

                    FireEvent(EventType.ConcatCardAndRevealBegin, moveData);
                    Move(moveData.fromPosition, moveData.toPosition, animDoneCallback: () =>
                    {
                        CardPosition flipPos = new CardPosition(
                            moveData.fromPosition.containerType,
                            moveData.fromPosition.col,
                            moveData.fromPosition.row - 1);

                        FireEvent(EventType.ConcatCardAndRevealStartReveal, moveData);
                        Flip(flipPos, animDoneCallback: () =>
                        {
                            mIsRunningAnimate = false;
                            mHistoryOperations.Push(new Operation(Operation.Type.CONCAT_REVEAL,
                                                              moveData));
                            FireEvent(EventType.ConcatCardAndRevealEnd, moveData);
                        });
                    });
                }
            }
        }

        return op != null;
    }

    /// <summary>
    /// Returns the held cards to their model positions at 30 units/s, keeping their raised depth in
    /// flight, then puts them down and clears mIsRunningAnimate. A copy of the list is taken
    /// because callers clear mTouchingCards right away. With no held cards, the flag is left alone.
    /// </summary>
    void MoveCardsback()
    {
        int cardCount = mTouchingCards.Count;
        List<GameObject> cards = new List<GameObject>(mTouchingCards);

        if (cardCount > 0)
        {
            mIsRunningAnimate = true;
        }

        ActionRun.DoneCallback doneCallback = delegate(ActionRun action)
        {
            cardCount--;
            if (cardCount == 0)
            {
                mIsRunningAnimate = false;
                PutDownCards(cards);
            }
        };
        for (int i = 0; i < mTouchingCards.Count; i++)
        {
            CardPosition position = GetCardPositionById(mTouchingCards[i].GetComponent<CardController>().data.id);
            Vector3 dest = GetCardTargetWorldPosition(position);
            dest = new Vector3(dest.x, dest.y, mTouchingCards[i].transform.position.z);
            float delay = Vector3.Distance(mTouchingCards[i].transform.position, dest) / kMoveCardsBackSpeed;
            ActionRun moveToAction = new ActionRunMoveTo(this, mTouchingCards[i].transform, dest, delay);
            moveToAction.doneCallback = doneCallback;
            moveToAction.Run();
        }
    }

    /// <summary>
    /// Returns the first column of the target container, in index order, whose row-0 card is
    /// movable and passes TestMove with the card at position. Columns with the same index as
    /// position.col are skipped, and the resulting move targets row 0.
    /// </summary>
    Operation TryGenerateConcatOperation(CardPosition position, ContainerType targetContainerType, int maxCardCount = 65535)
    {
        List<CardModel>[] targetContainer = this[targetContainerType];

        for (int i = 0; i < targetContainer.Length; ++i)
        {
            if (i != position.col)
            {
                if (targetContainer[i].Count != 0
                    && IsCardMovable(targetContainer[i][0].id))
                {
                    CardPosition toPosition = new CardPosition(targetContainerType, i, 0);
                    MoveResultCode moveResult = TestMove(position, toPosition, maxCardCount);
                    if (MoveResultCode.OkMove == moveResult)
                    {
                        return new Operation(Operation.Type.CONCAT, new MoveData(position, toPosition));
                    }
                    else if (MoveResultCode.OkMoveAndReveal == moveResult)
                    {
                        return new Operation(Operation.Type.CONCAT_REVEAL, new MoveData(position, toPosition));
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Lazily lists deck cards: the waste top first, then stock and waste cards chosen by stepping
    /// maxDrawCount at a time. Example with a draw size of 3, 7 stock cards and 5 waste cards:
    /// waste 4, stock 4, 1, 0, waste 2, stock 6, 3.
    /// </summary>
    private IEnumerable<int> GetValidOprandsFromDeck()
    {

        List<CardModel>[] deck = this[ContainerType.DECK];

        if (deck[1].Count > 0)
        {
            yield return deck[1][deck[1].Count - 1].id;
        }
        // With an empty stock and the pass limit reached, only the waste top is offered.
        if (deck[0].Count == 0 && HasReachedDeckTraverseLimit())
        {
        }
        else
        {
            int row = deck[0].Count;  // 当 deck 0 中有剩余卡片的时候转换初始值

            while (row != 0)
            {
                if (row >= maxDrawCount)
                {
                    row -= maxDrawCount;
                }
                else
                {
                    row = 0;
                }
                yield return deck[0][row].id;
            }

            // Walks the waste in draw-size steps from index maxDrawCount - 1, while the index
            // stays below the waste top.
            row = -1;
            while (true)
            {
                row += maxDrawCount;
                if (row >= deck[1].Count - 1)
                {
                    break;
                }
                yield return deck[1][row].id;
            }
            // When the steps did not land on the waste top, the leftover offset is mapped into the
            // stock and walked down in draw-size steps while the index is above zero.
            if (row != deck[1].Count - 1)
            {
                row = deck[1].Count - 1 - row + deck[0].Count;
                while (row > 0)
                {
                    yield return deck[0][row].id;
                    row -= maxDrawCount;
                }
            }
        }
    }

    /// <summary>
    /// True when every card from position.row to its column's top is one lower than the card below
    /// it and has the same suit color, and also the same suit in FIVE_RUNS.
    /// </summary>
    private bool isContinue(CardPosition position)
    {
        print("test if is continue");
        int row = position.row;
        int col = position.col;
        var cards = mCards[(int)ContainerType.TABLEAU][col];
        int endCardsCount = cards.Count;
        for (int i = row; i < endCardsCount - 1; ++i)
        {
            if (cards[i].cardNumber - cards[i + 1].cardNumber != 1)
            {
                return false;
            }
            if (cards[i].suitColor != cards[i + 1].suitColor)
            {
                return false;
            }
            if (curGameMode == GameMode.FIVE_RUNS && cards[i].suit != cards[i + 1].suit)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// For tableau columns 0 to 9, appends to shownCardList either an empty-column entry with count
    /// 0 or the first face-up row whose run reaches the top, with the number of cards in it. The
    /// list is then sorted longest first; it is not cleared here.
    /// </summary>
    void GenerateHintList()
    {
        var tableau = this[ContainerType.TABLEAU];
        for (int i = 0; i < 10; ++i)
        {
            if (tableau[i].Count == 0)
            {
                CardPosition pos = new CardPosition(ContainerType.TABLEAU, i, 0);
                HintPosition hintPos = new HintPosition(pos, 0);
                shownCardList.Add(hintPos);
            }
            else
            {
                for (int j = 0; j < tableau[i].Count; ++j)
                {
                    CardPosition pos = new CardPosition(ContainerType.TABLEAU, i, j);
                    if (this[pos].frontIsShown && isContinue(pos))
                    {
                        int numsOfShown = tableau[i].Count - pos.row;
                        HintPosition hintPos = new HintPosition(pos, numsOfShown);
                        shownCardList.Add(hintPos);
                        break;
                    }
                }
            }
        }

        shownCardList.Sort(
            (HintPosition x, HintPosition y) =>
            {
                if (x.numsOfShown == y.numsOfShown)
                    return 0;
                else if (x.numsOfShown > y.numsOfShown)
                    return -1;
                else
                    return 1;
            }
        );
        print("sizeof shownCardList: " + shownCardList.Count);
    }


    /// <summary>
    /// Finds a partner for the card at position. It tries the uncovered row-0 cards of the other
    /// tableau slots, from the last slot down, then the top card of each deck column, from the last
    /// column down. Returns an ELIMINATE from position to the partner, or null.
    /// </summary>
    Operation TryGenerateEliminateOperation(CardPosition position)
    {
        List<CardModel>[] tableau = this[ContainerType.TABLEAU];
        List<CardModel>[] deck = this[ContainerType.DECK];

        for (int i = tableau.Length - 1; i >= 0; --i)
        {
            if (position.containerType == ContainerType.TABLEAU && i == position.col)
            {
                continue;
            }
            if (mCards[(int)ContainerType.TABLEAU][i].Count != 0
                && IsCardMovable(mCards[(int)ContainerType.TABLEAU][i][0].id))
            {
                CardPosition t = new CardPosition(ContainerType.TABLEAU, i, 0);
                MoveResultCode moveResult = TestMove(position, t);
                if (MoveResultCode.OkMove == moveResult)
                {
                    return (new Operation(Operation.Type.ELIMINATE, new MoveData(position, t)));
                }
            }
        }
        for (int i = deck.Length - 1; i >= 0; --i)
        {
            int cardCount = deck[i].Count;
            if (cardCount != 0)
            {
                // The card's own deck position is skipped, so it never pairs with itself.
                if (position.containerType == ContainerType.DECK && cardCount - 1 == position.row && i == position.col)
                {
                    continue;
                }

                CardPosition t = new CardPosition(ContainerType.DECK, i, cardCount - 1);
                MoveResultCode moveResult = TestMove(position, t);
                if (MoveResultCode.OkMove == moveResult)
                {
                    return (new Operation(Operation.Type.ELIMINATE, new MoveData(position, t)));
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Lazy hint order: uncovered tableau kings, kings on deck tops, pairs for each uncovered
    /// tableau card, and finally a one-card DRAW. GiveHint and isDeadEnd consume only the first
    /// item.
    /// </summary>
    private IEnumerable<Operation> GenerateHints()
    {
        List<CardModel>[] tableau = this[ContainerType.TABLEAU];
        List<CardModel>[] deck = this[ContainerType.DECK];

        for (int col = tableau.Length - 1; col >= 0; --col)
        {
            if (tableau[col].Count != 0
                && IsCardMovable(tableau[col][0].id)
                && tableau[col][0].cardNumber == (int)CardModel.CardNumber.NUM_K)
            {
                CardPosition position = new CardPosition(ContainerType.TABLEAU, col, 0);
                Operation operation = new Operation(Operation.Type.ELIMINATE, new MoveData(position, position));
                yield return operation;
            }
        }
        for (int i = deck.Length - 1; i >= 0; --i)
        {
            int cardCount = deck[i].Count;
            if (cardCount != 0
                && deck[i][cardCount - 1].cardNumber == (int)CardModel.CardNumber.NUM_K)
            {
                CardPosition position = new CardPosition(ContainerType.DECK, i, cardCount - 1);
                Operation operation = new Operation(Operation.Type.ELIMINATE, new MoveData(position, position));
                yield return operation;
            }
        }
        for (int col = tableau.Length - 1; col >= 0; --col)
        {
            if (tableau[col].Count != 0
                && IsCardMovable(tableau[col][0].id))
            {
                CardPosition position = new CardPosition(ContainerType.TABLEAU, col, 0);
                Operation operation = TryGenerateEliminateOperation(position);
                if (operation != null)
                {
                    yield return operation;
                }
            }
        }
        // Offered while the stock has cards or a refill remains, always as a one-card DRAW.
        if (deck[0].Count != 0
            || drawCardsCount != 0)
        {
            Operation operation = new Operation(
                Operation.Type.DRAW,
                new DrawData(1));
            yield return operation;
        }
    }

    #region Celebrate Animation

    /// <summary>
    /// Starts the win sequence: score popups are cancelled, the deck is hidden, the animation is
    /// built, and CelebrateBegin fires. The skip flag and explosion count are reset for this run.
    /// </summary>
    public void ShowCelebrateAnim()
    {
        CancelAnim();
        HideDeckCards();

        ShoupaiAnim();
        FireEvent(EventType.CelebrateBegin);
        mIsCelebrateSkipped = false;
        mExplodedCardCount = 0;
    }

    /// <summary>
    /// Builds the win animation once. It copies every card's front sprite into the prefab child
    /// named by suit letter and rank, then waits for the animation's length before showing the
    /// result dialog.
    /// </summary>
    void ShoupaiAnim()
    {
        if (shoupai != null)
        {
            return;
        }
        char[] suits = { 'd', 'c', 'h', 's' };
        shoupai = UnityEngine.Object.Instantiate(
            Resources.Load<GameObject>("Prefabs/Effects/shoupai"), new Vector3(0, 0), new Quaternion());

        // Length of the state the Animator is in right after creation; WaitShoupai waits that
        // long.
        float waitTime = shoupai.GetComponent<Animator>().GetCurrentAnimatorStateInfo(shoupai.GetComponent<Animator>().GetLayerIndex("Base Layer")).length;

        for (int i = 0; i < 4; i++)
        {
            for (int j = 1; j <= 13; j++)
            {
                // Card ids run rank-major, suit-minor: rank j with suit index i gives id (j - 1) *
                // 4 + i, so j = 5, i = 2 gives id 18 for child h5.
                int presuit = (j - 1) * 4;
                int mycard = presuit + i;
                GameObject cardObj = this.GetGameObjectWithCardId(mycard);
                string path = suits[i] + j.ToString();

                shoupai.transform.Find(path).GetComponent<SpriteRenderer>().sprite = cardObj.GetComponent<CardController>().frontSprite;
                shoupai.transform.Find(path).transform.localScale = cardObj.GetComponent<CardController>().transform.localScale;
            }
        }
        // The KB child takes the back sprite and scale of card 1.
        shoupai.transform.Find("KB").GetComponent<SpriteRenderer>().sprite = this.GetGameObjectWithCardId(1).GetComponent<CardController>().backSprite;
        shoupai.transform.Find("KB").transform.localScale = this.GetGameObjectWithCardId(1).GetComponent<CardController>().transform.localScale;
        StartCoroutine(WaitShoupai(waitTime));
    }

    /// <summary>
    /// Shows the result dialog after the animation, unless SkipCelebrate ran first.
    /// </summary>
    IEnumerator WaitShoupai(float time)
    {
        yield return new WaitForSeconds(time);
        if (!mIsCelebrateSkipped)
        {
            Destroy(shoupai);
            game.HideButtonSkipCelebrate();
            game.ShowGameResultDialog();
        }
    }

    /// <summary>
    /// Hides every stock and waste card object, the deck bases and the draw button for the
    /// celebration.
    /// </summary>
    void HideDeckCards()
    {
        var deck = this[ContainerType.DECK];
        for (int i = 0; i < 2; i++)
        {
            if (deck[i].Count != 0)
            {
                for (int j = 0; j < deck[i].Count; j++)
                {
                    int cardId = mCards[(int)ContainerType.DECK][i][j].id;
                    GameObject cardObj = this.GetGameObjectWithCardId(cardId);
                    cardObj.SetActive(false);
                }
            }
        }
        deck0Base.SetActive(false);
        deck1Base.SetActive(false);
        deck2Base.SetActive(false);
        game.buttonDraw.gameObject.SetActive(false);
    }

    /// <summary>
    /// Stops every celebration animation, returns glows to the pool and recycles the card objects
    /// through ClearCards.
    /// </summary>
    public void CleanCelebrate()
    {
        for (int i = 0; i < mFadeInAndOut.Length; i++)
        {
            if (mFadeInAndOut[i] != null)
            {
                mFadeInAndOut[i].Stop();
                mFadeInAndOut[i] = null;
            }
        }

        foreach (GameObject glow in mUsingCardGlow)
        {
            glow.SetActive(false);
            ObjectPool.Instance.RecycleObject(CARD_GLOW_PREFAB_PATH, glow);
        }
        mUsingCardGlow.Clear();

        foreach (ActionRun a in actionsRotate)
        {
            a.Stop();
        }
        actionsRotate.Clear();

        foreach (ActionRun a in actionsThrow)
        {
            a.Stop();
        }
        actionsThrow.Clear();

        ClearCards();
    }

    /// <summary>
    /// Marks the celebration as skipped, so WaitShoupai and any pending ScheduleThrowCard step do
    /// nothing further.
    /// </summary>
    public void SkipCelebrate()
    {
        mIsCelebrateSkipped = true;
        UnityEngine.Object.Destroy(shoupai);
    }

    /// <summary>
    /// Throws cards one at a time. After waitTime the current card is thrown and pushed onto
    /// eliminatedCards, and the next one is scheduled 0.1 s later. A skip stops the chain at its
    /// next step.
    /// </summary>
    void ScheduleThrowCard(
        IEnumerator<GameObject> getNext,
        Rect boundingBox,
        float waitTime)
    {
        ActionRunCallFunc.CallFunc func = delegate
        {
            if (!mIsCelebrateSkipped)
            {
                ThrowCard(getNext.Current, boundingBox);
                eliminatedCards.Push(getNext.Current);
                if (getNext.MoveNext())
                    ScheduleThrowCard(getNext, boundingBox, 0.1f);
            }
        };

        new ActionRunSequence(this, new ActionRun[] {
            new ActionRunWait(this, waitTime),
            new ActionRunCallFunc(this, func)
        }).Run();
    }

    /// <summary>
    /// After waitTime, takes two cards from the iterator, shrinks the first one showing the
    /// second's face, and pushes the first. When that step ends and the iterator has no next card,
    /// animDoneCallback runs.
    /// </summary>
    void ScheduleRemoveCard(
        IEnumerator<GameObject> getNext,
        float waitTime,
        System.Action animDoneCallback = null)
    {
        ActionRunCallFunc.CallFunc cf = delegate
        {
            GameObject card1 = getNext.Current;
            getNext.MoveNext();
            GameObject card2 = getNext.Current;
            RemoveCard(card1, card2);
            eliminatedCards.Push(card1);
        };

        ActionRun.DoneCallback dc = delegate(ActionRun action)
        {
            if (!getNext.MoveNext())
            {
                if (animDoneCallback != null)
                {
                    animDoneCallback();
                }
                print("test");
            }
        };

        ActionRunSequence seq = new ActionRunSequence(this, new ActionRun[] {
            new ActionRunWait(this, waitTime),
            new ActionRunCallFunc(this, cf) });
        seq.doneCallback = dc;
        seq.Run();
    }

    /// <summary>
    /// Throws a card on a parabola to a random point in boundingBox, with gravity a = (0, -20),
    /// horizontal speed v and no initial vertical speed, plus a glow that fades in and a spin. When
    /// the throw ends, the glow is recycled, the card is hidden and a firework plays.
    /// </summary>
    void ThrowCard(GameObject card, Rect boundingBox)
    {
        card.transform.position = new Vector3(card.transform.position.x, card.transform.position.y, takenUpCardPositionZ);

        Vector3 a = new Vector3(0, -20);

        float endX = UnityEngine.Random.Range(boundingBox.xMin, boundingBox.xMax);
        float endY = UnityEngine.Random.Range(boundingBox.yMin, boundingBox.yMax);

        float x = endX - card.transform.position.x;
        float y = endY - card.transform.position.y;

        // Fall time from y = ½·a.y·t²: t = sqrt(2y / a.y), which is real only when the end point
        // is not above the card. Example: y = -5 gives t ≈ 0.71 s, and x = 3 then gives v ≈ 4.24.
        float t = Mathf.Sqrt(2 * y / a.y);

        float v = x / t;
        float w = 0;

        GameObject glow = ObjectPool.Instance.GetObject(CARD_GLOW_PREFAB_PATH);
        mUsingCardGlow.Add(glow);

        glow.SetActive(true);
        glow.transform.SetParent(card.transform);
        glow.transform.localPosition = new Vector3();
        glow.transform.localRotation = new Quaternion();
        SpriteRenderer spriteRenderer = glow.GetComponent<SpriteRenderer>();
        spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, 0);
        new ActionRunAlphaChangeTo(this, new SpriteRendererAlphaAccessor(glow.GetComponent<SpriteRenderer>()), 1, t * 0.8f).Run();

        // A 90° turn every 0.1 s, ten times: 900° over one second.
        var actionRotate = new ActionRunRepeat(card.GetComponent<CardController>(), new ActionRunRotateBy(card.GetComponent<CardController>(), card.transform, new Vector3(0, 0, 360.0f / 4), 0.1f), 10);
        actionsRotate.Add(actionRotate);
        actionRotate.Run();

        var actionThrow = new ActionRunThrow(card.GetComponent<CardController>(), card.transform, new Vector3(v, w), a, t);
        actionThrow.doneCallback = delegate(ActionRun action)
        {
            mUsingCardGlow.Remove(glow);
            glow.SetActive(false);
            ObjectPool.Instance.RecycleObject(CARD_GLOW_PREFAB_PATH, glow);

            // hide card
            card.SetActive(false);
            // setup fire work

            GameObject firework = ObjectPool.Instance.GetObject(CELEBRATE_FIREWORK_PREFAB_PATH);
            firework.SetActive(true);
            firework.transform.position = card.transform.position;

            ParticleSystem ps = firework.GetComponent<ParticleSystem>();

            SoundManager.GetInstance().PlayAudio(6, "firework");

            StartCoroutine(ScheduleRecycle(CELEBRATE_FIREWORK_PREFAB_PATH, firework, ps.main.duration + ps.main.startLifetime.constantMax));

            ++mExplodedCardCount;

            actionsThrow.Remove(actionThrow);
            actionsRotate.Remove(actionRotate);

            // CelebrateEnd fires after the 52nd card explodes.
            if (mExplodedCardCount == 52)
            {
                FireEvent(EventType.CelebrateEnd);
            }
        };
        actionsThrow.Add(actionThrow);
        actionThrow.Run();
    }

    /// <summary>
    /// Removal effect. The card is raised and shows frontCard's face while it shrinks; then its
    /// scale and sprite are restored, it is hidden, a firework plays and animDoneCallback runs.
    /// </summary>
    void RemoveCard(GameObject card, GameObject frontCard, System.Action animDoneCallback = null)
    {
        card.transform.position = new Vector3(card.transform.position.x, card.transform.position.y, takenUpCardPositionZ);

        Sprite originalSprite = card.GetComponent<CardController>().frontSprite;
        card.GetComponent<CardController>().frontSprite = frontCard.GetComponent<CardController>().frontSprite;

        // Eight repeats of a 0.1 s shrink step, about 0.8 s in all.
        ActionRunRepeat action = new ActionRunRepeat(card.GetComponent<CardController>(), new ActionRunScaleSmaller(card.GetComponent<CardController>(), card.transform, new Vector3(0, 0, 360.0f / 4), 0.1f, isGrow: false), 4 * 2);
        action.doneCallback = delegate(ActionRun a)
        {
            card.transform.localScale = new Vector3(1, 1);
            card.GetComponent<CardController>().frontSprite = originalSprite;
            card.SetActive(false);

            GameObject firework = ObjectPool.Instance.GetObject(CELEBRATE_FIREWORK_PREFAB_PATH);
            firework.SetActive(true);
            firework.transform.position = card.transform.position;

            ParticleSystem ps = firework.GetComponent<ParticleSystem>();
            StartCoroutine(ScheduleRecycle(CELEBRATE_FIREWORK_PREFAB_PATH, firework, ps.main.duration + ps.main.startLifetime.constantMax));
            if (animDoneCallback != null)
            {
                animDoneCallback();
            }
        };
        actionsRotate.Add(action);
        action.Run();
        // The sound name cycles through 1 to 10 on a shared counter; a counter of 12 plays
        // score_collect_3 and then becomes 13.
        SoundManager.GetInstance().PlayAudio(4, "score_collect_" + (game.mIndexAudioCollect++ % 10 + 1));
    }

    /// <summary>
    /// Registers the object in schedulingRecycle for the wait, so ExecuteSchedules can recycle it
    /// early, then recycles it and removes the entry.
    /// </summary>
    IEnumerator ScheduleRecycle(string resPath, GameObject obj, float delay)
    {
        schedulingRecycle.Add(obj, resPath);
        yield return new WaitForSeconds(delay);
        obj.SetActive(false);
        ObjectPool.Instance.RecycleObject(resPath, obj);
        schedulingRecycle.Remove(obj);
    }
    #endregion

    #region Events

    /// <summary>
    /// Applies a left_hand_mode change: the stick buttons swap and every card object is put back at
    /// its slot position for the new layout.
    /// </summary>
    public void OnHandModeChange(string key)
    {
        Debug.Log("OnHandModeChange");
        mLeftHand = Prefs.Instance.GetBool(key);
        tableauController.UpdateHandMode(mLeftHand);
        magicStickLeft.SetActive(mLeftHand);
        magicStickRight.SetActive(!mLeftHand);
        RepositionCardOnModeChange();
    }

    /// <summary>
    /// Snaps every card to GetCardTargetWorldPosition without animation.
    /// </summary>
    private void RepositionCardOnModeChange()
    {
        for (int containerTypei = 0, len = System.Enum.GetNames(typeof(ContainerType)).Length; containerTypei < len; ++containerTypei)
        {
            List<CardModel>[] cardsByContainerType = this[(ContainerType)containerTypei];
            for (int j = 0; j < cardsByContainerType.Length; ++j)
            {
                for (int k = 0; k < cardsByContainerType[j].Count; ++k)
                {
                    int cardId = cardsByContainerType[j][k].id;
                    CardPosition cardPos = GetCardPositionById(cardId);
                    Vector3 pos = GetCardTargetWorldPosition(cardPos);

                    GameObject obj = GetGameObjectWithCardId(cardId);
                    obj.transform.position = pos;
                }
            }
        }
    }

    #endregion

    #region Utility functions

    /// <summary>
    /// Debug dump listing every column of every container, one line each.
    /// </summary>
    public override string ToString()
    {
        string result = "game view\n....";
        for (int i = 0; i < mCards.Length; i++)
        {
            for (int j = 0; j < mCards[i].Length; j++)
            {
                result += string.Format("{0}[{1}]: ", (ContainerType)i, j);
                for (int k = 0; k < mCards[i][j].Count; k++)
                {
                    result += mCards[i][j][k];
                    if (k < mCards[i][j].Count - 1)
                        result += "  ";
                }
                result += '\n';
            }
        }

        return result;
    }

    #endregion

    #region ActionHint
    /// <summary>
    /// Buckets every movable card of columns 0 to 9 by cardNumber (0 to 12) in cardMovablePos, each
    /// with the number of cards from it to its column's top, then sorts each bucket by that number,
    /// largest first.
    /// </summary>
    void GenerateCardMovableList()
    {
        for (int i = 0; i < 10; ++i)
        {
            for (int j = 0, jmax = mCards[(int)ContainerType.TABLEAU][i].Count; j < jmax; ++j)
            {
                var card = mCards[(int)ContainerType.TABLEAU][i][j];
                if (IsCardMovable(card.id))
                {
                    CardPosition pos = new CardPosition(ContainerType.TABLEAU, i, j);
                    int numsOfShown = jmax - j;
                    HintPosition hintPos = new HintPosition(pos, numsOfShown);
                    cardMovablePos[card.cardNumber].Add(hintPos);
                }
            }
        }
        for (int i = 0; i < 13; i++)
        {
            cardMovablePos[i].Sort(
           (HintPosition x, HintPosition y) =>
           {
               if (x.numsOfShown == y.numsOfShown)
                   return 0;
               else if (x.numsOfShown > y.numsOfShown)
                   return -1;
               else
                   return 1;
           });
        }
        print("ohoh");
    }

    /// <summary>
    /// For columns 0 to 9, appends the number of cards from the first movable row to the top; an
    /// empty column appends 0.
    /// </summary>
    void GenerateMovableNumsOfCol()
    {
        for (int i = 0; i < 10; ++i)
        {
            int count = mCards[(int)ContainerType.TABLEAU][i].Count;
            if (count == 0)
            {
                movableNumsOfCol.Add(count);
            }
            for (int j = 0, jmax = mCards[(int)ContainerType.TABLEAU][i].Count; j < jmax; ++j)
            {
                var card = mCards[(int)ContainerType.TABLEAU][i][j];
                if (IsCardMovable(card.id))
                {
                    int moveNums = jmax - j;
                    movableNumsOfCol.Add(moveNums);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Empties the 13 buckets before they are rebuilt.
    /// </summary>
    void ClearCardMovableList()
    {
        for (int i = 0; i < 13; i++)
        {
            cardMovablePos[i].Clear();
        }
    }

    void ReverseCardMovableList()
    {
        for (int i = 0; i < 13; i++)
        {
            cardMovablePos[i].Reverse();
        }
    }

    /// <summary>
    /// Chooses hintOperation: first the best same-color move, then a move of any color, then
    /// GenerateTheLastTwo. A cost of 0 after the first pass, or of 1994 after the second, means no
    /// candidate was found, because those are the start values of the maximum and minimum searches.
    /// </summary>
    void Hint()
    {
        GenerateTheBestHint(sameColorOperation: true);
        if (theBestHint.sz == 0)
        {
            GenerateTheBestHint(sameColorOperation: false);
            if (theBestHint.sz == 1994)
            {
                GenerateTheLastTwo();
            }
            else if (theBestHint.sz != 0 && theBestHint.sz != 1994)
            {
                hintOperation = new Operation(theBestHint.hintType, new MoveData(theBestHint.fromPosition, theBestHint.targetPosition));
            }
        }
        else
        {
            hintOperation = new Operation(theBestHint.hintType, new MoveData(theBestHint.fromPosition, theBestHint.targetPosition));
        }
        theBestHint = null;
    }

    /// <summary>
    /// Rebuilds the movable-card tables, then searches every non-empty column i for a movable card
    /// one below its top card. The first pass keeps the highest cost and requires the same color;
    /// the second keeps the lowest cost, with the buckets reversed.
    /// </summary>
    void GenerateTheBestHint(bool sameColorOperation = true)
    {
        ClearCardMovableList();
        movableNumsOfCol.Clear();

        GenerateMovableNumsOfCol();  // 第i列可移动到别的列的卡片张数
        GenerateCardMovableList();// 第i列都有什么可以移动的牌

        if (!sameColorOperation)
        {
            ReverseCardMovableList();
        }  // 不限同色时，对每个 list 反序
        // Start value for the search: pass one keeps the largest cost above 0, and pass two the
        // smallest cost below 1994.
        int costSz;
        if (sameColorOperation)
            costSz = 0;
        else
            costSz = 1994;
        CardPosition sourcePosition = new CardPosition(ContainerType.TABLEAU, 0, 0);
        CardPosition destPosition = new CardPosition(ContainerType.TABLEAU, 0, 0);
        Operation.Type ophint = Operation.Type.CONCAT;

        for (int i = 0; i < 10; i++) /// 共10列
        {
            int cardCount = mCards[(int)ContainerType.TABLEAU][i].Count;
            if (cardCount == 0)
            {
                continue;
            }
            int movableNums = movableNumsOfCol[i];
            int tableauCardValue = mCards[(int)ContainerType.TABLEAU][i][cardCount - 1].cardNumber;
            int tableauCardSuitColor = (int)mCards[(int)ContainerType.TABLEAU][i][cardCount - 1].suitColor;
            if (tableauCardValue == 0)  /// A不能动
            {
                continue;
            }
            int smallCardValue = tableauCardValue - 1;
            int maxSize = cardMovablePos[smallCardValue].Count;
            for (int j = 0; j < maxSize; j++)   /// smallCardValue列全部遍历
            {
                CardPosition cardPosition = cardMovablePos[smallCardValue][j].hintPosition;
                int cardColor = (int)this[cardPosition].suitColor;
                if (sameColorOperation && cardColor != tableauCardSuitColor)   /// 不是我们要找的同色的牌
                {
                    continue;
                }
                // Cost adds what could leave the target column to what would move with the
                // candidate, as 1 + 2 = 3. The candidate is kept only when this exceeds the number
                // of cards that can already leave its own column.
                int cost = movableNums + cardMovablePos[smallCardValue][j].numsOfShown;
                int thisColumnMovableNum = movableNumsOfCol[cardPosition.col];
                if (cost <= thisColumnMovableNum)   /// 说明有冲突
                {
                    continue;
                }
                if (sameColorOperation && costSz < cost)
                {
                    sourcePosition = new CardPosition(ContainerType.TABLEAU, cardPosition.col, cardPosition.row);
                    // The destination row is one past the target column's top.
                    destPosition = new CardPosition(ContainerType.TABLEAU, i, cardCount);
                    if (sourcePosition.row == 0)
                    {
                        ophint = Operation.Type.CONCAT;
                    }
                    else if (mCards[(int)ContainerType.TABLEAU][sourcePosition.col][sourcePosition.row - 1].frontIsShown)
                    {
                        ophint = Operation.Type.CONCAT;
                    }
                    else
                    {
                        ophint = Operation.Type.CONCAT_REVEAL;
                    }
                    costSz = cost;
                }
                if (!sameColorOperation && costSz > cost)
                {
                    sourcePosition = new CardPosition(ContainerType.TABLEAU, cardPosition.col, cardPosition.row);
                    destPosition = new CardPosition(ContainerType.TABLEAU, i, cardCount);
                    if (sourcePosition.row == 0)
                    {
                        ophint = Operation.Type.CONCAT;
                    }
                    else if (mCards[(int)ContainerType.TABLEAU][sourcePosition.col][sourcePosition.row - 1].frontIsShown)
                    {
                        ophint = Operation.Type.CONCAT;
                    }
                    else
                    {
                        ophint = Operation.Type.CONCAT_REVEAL;
                    }
                    costSz = cost;
                }
            }
        }
        // Post-check on the chosen concat. When the cards under the source and under the
        // destination have the same number, the move is rejected by setting the cost to 1994 in
        // two cases: the card under the source matches the source's color while the one under the
        // destination does not, or the two cards underneath share a color.
        if (ophint == Operation.Type.CONCAT && sourcePosition.row > 0 && destPosition.row > 0)
        {
            int sourceCardValue = mCards[(int)ContainerType.TABLEAU][sourcePosition.col][sourcePosition.row - 1].cardNumber;
            int destinationCardValue = mCards[(int)ContainerType.TABLEAU][destPosition.col][destPosition.row - 1].cardNumber;
            if (sourceCardValue == destinationCardValue)
            {
                if (mCards[(int)ContainerType.TABLEAU][sourcePosition.col][sourcePosition.row - 1].suitColor == mCards[(int)ContainerType.TABLEAU][sourcePosition.col][sourcePosition.row].suitColor
                    && mCards[(int)ContainerType.TABLEAU][destPosition.col][destPosition.row - 1].suitColor != mCards[(int)ContainerType.TABLEAU][sourcePosition.col][sourcePosition.row].suitColor)
                {
                    costSz = 1994;
                }
                if (mCards[(int)ContainerType.TABLEAU][sourcePosition.col][sourcePosition.row - 1].suitColor == mCards[(int)ContainerType.TABLEAU][destPosition.col][destPosition.row - 1].suitColor)
                {
                    costSz = 1994;
                }
            }
        }
        theBestHint = new HintMoveData(ophint, sourcePosition, destPosition, costSz);
        print(costSz);
    }

    /// <summary>
    /// Fallback hint. It moves the movable run of the longest column to the last column found with
    /// a movable count of 0, ignoring columns whose movable count equals their size. Otherwise it
    /// suggests a draw while the stock has cards, and if not, leaves hintOperation null.
    /// </summary>
    void GenerateTheLastTwo()
    {
        Operation operation = null;

        int firstColBlock = -1;
        int maxNum = 0;
        int longestCol = -1;
        for (int i = 0; i < 10; i++)
        {
            if (movableNumsOfCol[i] == 0)
            {
                firstColBlock = i;
            }
            if (movableNumsOfCol[i] == mCards[(int)ContainerType.TABLEAU][i].Count)  // 通过判断 “第i列可移动到别的列的卡片张数”和“这张牌实际到牌基的卡片数量” 两个条件来判断这行牌是不是遍历过的，什么情况用K推动的话这俩数字是一样的，不用找了
            {
                continue;
            }
            if (movableNumsOfCol[i] > maxNum)  // 找到最长的一个列
            {
                maxNum = movableNumsOfCol[i];
                longestCol = i;
            }
        }

        if (firstColBlock != -1 && maxNum != 0)
        {
            CardPosition toPosition = new CardPosition(ContainerType.TABLEAU, firstColBlock, 0);
            int firstMovableRow = mCards[(int)ContainerType.TABLEAU][longestCol].Count - movableNumsOfCol[longestCol];  // 这一列最末尾牌的index
            // A run that starts at row 0 gives no hint here.
            if (firstMovableRow != 0)
            {
                CardPosition fromPosition = new CardPosition(ContainerType.TABLEAU, longestCol, firstMovableRow);
                Operation.Type hintType = mCards[(int)ContainerType.TABLEAU][longestCol][firstMovableRow - 1].frontIsShown ? Operation.Type.CONCAT : Operation.Type.CONCAT_REVEAL;
                operation = new Operation(hintType, new MoveData(fromPosition, toPosition));
                if (operation != null)
                {
                    hintOperation = operation;
                    return;
                }
            }
        }

        // Draw size is min(maxDrawCount, stock size).
        if (mCards[(int)ContainerType.DECK][0].Count != 0)
        {
            operation = new Operation(
                Operation.Type.DRAW,
                new DrawData(Math.Min(maxDrawCount, mCards[(int)ContainerType.DECK][0].Count)));
            hintOperation = operation;
            return;
        }

        hintOperation = operation;
    }

    /// <summary>
    /// Enters wild-card mode. Uncovered cards among the 28 slots become interactable and get a
    /// glow, all others are blocked, and deck3Base is shown until WildCardGlow hides it.
    /// </summary>
    public void ShowMaskAndFlicker()
    {
        this.isWaitingUseWildCard = true;
        List<GameObject> glowList = new List<GameObject>();
        for (int j = 0; j < 28; j++)
        {
            if (mCards[(int)ContainerType.TABLEAU][j].Count == 0)
            {
                continue;
            }
            GameObject cardObj = GetGameObjectWithCardId(mCards[(int)ContainerType.TABLEAU][j][0].id);
            if (IsCardMovable(mCards[(int)ContainerType.TABLEAU][j][0].id))
            {
                cardObj.GetComponent<CardController>().interatable = true;
                glowList.Add(cardObj);
            }
            else
            {
                cardObj.GetComponent<CardController>().interatable = false;
            }
        }

        deck3Base.SetActive(true);

        StartCoroutine(WildCardGlow(glowList));
    }

    /// <summary>
    /// Glows last 1.6 s unless CancelShowMask has already destroyed them; deck3Base is hidden one
    /// second after that.
    /// </summary>
    IEnumerator WildCardGlow(List<GameObject> glowList)
    {
        for (int i = 0; i < glowList.Count; i++)
        {
            GameObject glow = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/Effects/HintWildCard"), glowList[i].transform.position, new Quaternion());
            glow.transform.parent = glowList[i].transform;
            hintWild.Add(glow);
        }
        yield return new WaitForSeconds(1.6f);
        if (hintWild.Count > 0 && hintWild[hintWild.Count - 1] != null)
        {
            DestroyCardGlow();
        }
        yield return new WaitForSeconds(1.0f);
        deck3Base.SetActive(false);
    }

    /// <summary>
    /// 这一个方法在撤销和删除所有动画的时候调用,先判断是否存在glow动画，存在的话直接delete，不存在直接return
    /// </summary>
    void DestroyCardGlow()
    {
        // The entries are set to null, not removed, so a later check on the last entry can tell
        // that the glows are already gone.
        int cnt = hintWild.Count;
        for (int i = 0; i < cnt; i++)
        {
            if (hintWild[i] == null)
            {
                continue;
            }
            UnityEngine.Object.Destroy(hintWild[i]);
            hintWild[i] = null;
        }
    }

    /// <summary>
    /// 移出使用WildCard后，恢复原来情况
    /// </summary>
    void CancelShowMask()
    {
        // Re-enables every tableau slot's card, removes the glows and the mask, and clears the
        // wild-card flag.
        for (int j = 0; j < 28; j++)
        {
            if (mCards[(int)ContainerType.TABLEAU][j].Count == 0)
            {
                continue;
            }
            GameObject cardObj = GetGameObjectWithCardId(mCards[(int)ContainerType.TABLEAU][j][0].id);
            cardObj.GetComponent<CardController>().interatable = true;
        }
        DestroyCardGlow();
        deck3Base.SetActive(false);
        this.isWaitingUseWildCard = false;
    }

    /// <summary>
    /// Removes a pair, or a single card when twoCards is false, and advances the combo counter. The
    /// animations start first, a score popup is chosen by the combo count, and the models are
    /// removed last. The done callbacks run later and record an ELIMINATE unless a wild card was in
    /// use.
    /// </summary>
    public void EliminateCards(CardPosition cardA, CardPosition cardB, bool twoCards)
    {
        this.game.continuousCount++;

        int cardIdA = mCards[(int)cardA.containerType][cardA.col][cardA.row].id;
        GameObject cardObjA = this.GetGameObjectWithCardId(cardIdA);
        int cardIdB = mCards[(int)cardB.containerType][cardB.col][cardB.row].id;
        GameObject cardObjB = this.GetGameObjectWithCardId(cardIdB);
        // The first card of a pair is hidden and pushed at once. The second shrinks showing the
        // first's face and is pushed afterwards, so undo pops cardB before cardA.
        if (twoCards)
        {
            eliminatedCards.Push(cardObjA);
            cardObjA.SetActive(false);
        }

        mIsRunningAnimate = true;

        // Captured before the animations start, because the callbacks reset the flag.
        bool usingWildCard = game.canEliminateAnyCard;

        // A stock card leaving while other stock cards remain exposes a new stock top. The removal
        // then chains into FlipDeckFirstCard and records a FLIP above the ELIMINATE.
        if (RemoveAndReveal(cardA, cardB))
        {
            RemoveCard(cardObjB, cardObjA,
                animDoneCallback: () =>
                {
                    FlipDeckFirstCard(animDoneCallback: () =>
                    {
                        mIsRunningAnimate = false;

                        if (!usingWildCard)
                        {
                            mHistoryOperations.Push(new Operation(Operation.Type.ELIMINATE,
                                                              new MoveData(cardA, cardB)));
                            // 因为发手牌的时候已经放置于正面朝下的状态，所以补牌的时候也执行翻转动作
                            mHistoryOperations.Push(new Operation(Operation.Type.FLIP,
                                                                  null));
                        }
                        else
                        {
                            game.mCanEliminateAnyCard = false;
                        }
                    }
                    );
                });
        }
        else
        {
            RemoveCard(cardObjB, cardObjA,
                animDoneCallback: () =>
                {
                    mIsRunningAnimate = false;

                    if (!usingWildCard)
                    {
                        mHistoryOperations.Push(new Operation(Operation.Type.ELIMINATE,
                                                          new MoveData(cardA, cardB)));
                    }
                    else
                    {
                        game.mCanEliminateAnyCard = false;
                    }
                }
            );
        }

        eliminatedCards.Push(cardObjB);

        // Position used for the row-clear check: the tableau card when a tableau card pairs with a
        // deck card, otherwise the card in the higher column.
        CardPosition from;
        if (cardA.containerType == ContainerType.DECK && cardB.containerType == ContainerType.TABLEAU)
        {
            from = cardB;
        }
        else if (cardA.containerType == ContainerType.TABLEAU && cardB.containerType == ContainerType.DECK)
        {
            from = cardA;
        }
        else
        {
            from = cardA.col > cardB.col ? cardA : cardB;
        }

        // Popup placement: 1.6 up for slots past 5, and 1.0 down for slots 0 to 5, the top three
        // rows. Slots 21 and 27, the ends of the bottom row, are nudged 1.5 inward.
        Vector3 destination = GetCardTargetWorldPosition(cardB);

        if (cardB.col > 5)
        {
            destination.y += 1.6f;
        }
        else
        {
            destination.y -= 1.0f;
        }

        if (cardB.col == 21)
        {
            destination.x += 1.5f;
        }
        else if (cardB.col == 27)
        {
            destination.x -= 1.5f;
        }

        // Combo analytics are sent only for numbered games, not for preset layouts.
        bool hasPresetTableauCards = (game.mLastInitGameData as PresetTableauCardsGameData) != null;

        // Combo tiers by the count after this removal: 3–5, 6–9 and 10 or more, with the plain
        // popup for 1 or 2.
        if (game.continuousCount >= 3 && game.continuousCount <= 5)
        {

            StartCoroutine(AddScoreAnim(NICE_X2_PATH, destination, 0.80f, from));
            if (!hasPresetTableauCards)
            {
                AppUtils.Upload101WithTab("solitaire_combo", (game.mLastInitGameData as NumberedBasicGameData).gameNumber.ToString(), 1);
            }
        }
        else if (game.continuousCount > 5 && game.continuousCount < 10)
        {
            StartCoroutine(AddScoreAnim(AMAZING_X3_PATH, destination, 1.76f, from));
            if (!hasPresetTableauCards)
            {
                AppUtils.Upload101WithTab("solitaire_combo", (game.mLastInitGameData as NumberedBasicGameData).gameNumber.ToString(), 2);
            }
        }
        else if (game.continuousCount >= 10)
        {
            StartCoroutine(AddScoreAnim(UNBELIVEABLE_X4_PATH, destination, 2.0f, from));
            if (!hasPresetTableauCards)
            {
                AppUtils.Upload101WithTab("solitaire_combo", (game.mLastInitGameData as NumberedBasicGameData).gameNumber.ToString(), 3);
            }
        }
        else
        {
            StartCoroutine(AddScoreAnim(ADD_50_PATH, destination, 0.80f, from));
        }

        // Models are removed after the animations start. The callbacks, such as FlipDeckFirstCard,
        // therefore see the board without these cards and flip the new stock top.
        List<CardModel> col1 = this[cardA.containerType][cardA.col];
        col1.RemoveRange(cardA.row, 1);
        if (twoCards)
        {
            List<CardModel> col2 = this[cardB.containerType][cardB.col];
            // With both cards in one column, removing cardA shifts the indices, so the last card
            // is taken instead of cardB.row.
            if (cardA.col == cardB.col)
            {
                col2.RemoveRange(col2.Count - 1, 1);
            }
            else
            {
                col2.RemoveRange(cardB.row, 1);
            }
        }
        mIsCelebrateSkipped = false;
        mExplodedCardCount = 0;
    }

    /// <summary>
    /// True when either card is in the stock and the stock holds more than one card, so that a card
    /// will remain to be flipped.
    /// </summary>
    bool RemoveAndReveal(CardPosition cardA, CardPosition cardB)
    {
        if ((cardA.containerType == ContainerType.DECK)
            && (cardA.col == 0)
            && (mCards[(int)ContainerType.DECK][0].Count > 1))
        {
            return true;
        }

        if ((cardB.containerType == ContainerType.DECK)
            && (cardB.col == 0)
            && (mCards[(int)ContainerType.DECK][0].Count > 1))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// True when every other slot in pos's row of the triangle is empty; deck positions never
    /// count. Row layer spans slots (layer - 1) × layer / 2 through that slot plus layer - 1, so
    /// slot 7 has layer 4 and spans slots 6 to 9.
    /// </summary>
    bool RemoveRow(CardPosition pos)
    {
        if (pos.containerType == ContainerType.DECK)
        {
            return false;
        }

        int col = pos.col;
        int layer = (int)System.Math.Round(System.Math.Sqrt((col + 1) * 2));
        int startIndex = (layer - 1) * layer / 2;

        int endIndex = startIndex - 1 + layer;
        for (int i = startIndex; i <= endIndex; i++)
        {
            if (i == pos.col)
            {
                continue;
            }
            if (mCards[(int)ContainerType.TABLEAU][i].Count != 0)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Shows a popup for delay seconds. If the popup still exists, it is removed and PlayRowClear
    /// decides the score event. If CancelAnim destroyed it meanwhile, the event fires here
    /// directly, with the row bonus when the row is clear. The check works because a destroyed
    /// Unity object compares equal to null.
    /// </summary>
    IEnumerator AddScoreAnim(string resPath, Vector3 showDes, float delay, CardPosition pos)
    {
        GameObject scoreAnim = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(resPath), showDes, new Quaternion());
        scoreAnimList.Add(scoreAnim);
        yield return new WaitForSeconds(delay);
        if (scoreAnim != null)
        {
            scoreAnim.SetActive(false);
            UnityEngine.Object.Destroy(scoreAnim);
            scoreAnim = null;
            PlayRowClear(pos);
        }
        else if (RemoveRow(pos))
        {
            int layer = (int)System.Math.Round(System.Math.Sqrt((pos.col + 1) * 2));

            FireEvent(EventType.EliminateCard, rowClearScore[layer]);
        }
        else
        {
            FireEvent(EventType.EliminateCard);
        }
    }

    /// <summary>
    /// Fires a plain EliminateCard unless the rest of pos's row is empty. In that case it shows the
    /// level effect for the row at its middle slot for 2.4 s, then fires EliminateCard with the row
    /// bonus.
    /// </summary>
    void PlayRowClear(CardPosition pos)
    {
        if (pos.containerType == ContainerType.DECK)
        {
            FireEvent(EventType.EliminateCard);
            return;
        }
        int col = pos.col;
        int layer = (int)System.Math.Round(System.Math.Sqrt((col + 1) * 2));
        int startIndex = (layer - 1) * layer / 2;
        int endIndex = startIndex - 1 + layer;
        for (int i = startIndex; i <= endIndex; i++)
        {
            if (i == pos.col)
            {
                continue;
            }
            if (mCards[(int)ContainerType.TABLEAU][i].Count != 0)
            {
                FireEvent(EventType.EliminateCard);
                return;
            }
        }

        // The middle slot is start + layer / 2; for an even row that is the right of the two
        // middle slots, so the popup moves 0.8 to the left. Layer 4 spans slots 6 to 9, giving
        // midpos 8.
        int midpos = startIndex + layer / 2;
        Vector3 showDes = GetCardTargetWorldPosition(new CardPosition(ContainerType.TABLEAU, midpos, 0));
        if (layer % 2 == 0)
        {
            showDes.x -= 0.8f;
        }
        string resPath = "Prefabs/Effects/Level" + layer + "_Add_Score";
        int[] rowClearScore = { 0, 10000, 5000, 3000, 2000, 1500, 1000, 500 };
        StartCoroutine(PlayRowClearAnim(resPath, showDes, 2.4f, rowClearScore[layer]));
    }
    /// <summary>
    /// Shows the row effect for delay seconds, then reports the bonus, even if the effect was
    /// already destroyed.
    /// </summary>
    IEnumerator PlayRowClearAnim(string resPath, Vector3 showDes, float delay, int rowClearScore)
    {
        GameObject rowClear = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(resPath), showDes, new Quaternion());
        scoreAnimList.Add(rowClear);
        yield return new WaitForSeconds(delay);
        if (rowClear != null)
        {
            rowClear.SetActive(false);
            UnityEngine.Object.Destroy(rowClear);
            rowClear = null;
        }
        FireEvent(EventType.EliminateCard, rowClearScore);
    }
    /// <summary>
    /// Destroys pending score popups, so their coroutines take the direct path in AddScoreAnim; on
    /// a finished board it also sets mIsRunningAnimate.
    /// </summary>
    public void CancelAnim()
    {
        if (isFinished)
        {
            mIsRunningAnimate = true;  // 用作 run 的 bool 值
        }
        // 清空得分动画列表，无法继续的动画直接 delete
        int size = scoreAnimList.Count;
        for (int i = 0; i < size; i++)
        {
            if (scoreAnimList[i] != null)
            {
                scoreAnimList[i].SetActive(false);
                UnityEngine.Object.Destroy(scoreAnimList[i]);
                scoreAnimList[i] = null;
            }
        }

        scoreAnimList.Clear();
    }
    #endregion
}
