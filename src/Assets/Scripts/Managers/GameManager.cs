/*
 * Sets up both decks and drives the draw step of each round. On wake it waits a second, shuffles
 * the local card list and sends only the card names to the server, then sends hero data. The other
 * side's lists arrive as names and are turned back into CardScriptableObjects with Resources.Load.
 * On the Draw phase both card managers draw, the Draw requirement is marked complete and the phase
 * advances; on PreCombat the switch-turn button is enabled. It also relays new debuff conditions
 * to subscribers and, from an editor button, writes one hero entry per side to JSON.
 */
using Cards;
using System.Collections.Generic;
using System.Threading.Tasks;
using EditorAttributes;
using UnityEngine;
using System.IO;

public class GameManager : MonoBehaviour
{
    public static GameManager Instance { get; private set; }

    public TurnManager turnManager;
    public ChainManager chainManager;
    #region CardManager
    [Space]
    public CardManager playerCardManager;
    public CardManager opponentCardManager;
    [Space]
    public List<CardScriptableObjects> heroCardDataFirst;
    public List<CardScriptableObjects> heroCardDataSecond;

    [Space]
    public List<CardScriptableObjects> cardDataListFirst;
    public List<CardScriptableObjects> cardDataListSecond;
    /// <summary>
    /// Names as received from the server, kept index-aligned with cardDataListSecond.
    /// </summary>
    public List<string> cardDataListSecondClass;

    [Space] public PlayerHeroCardData playerHeroCardData;
    public CardDataListHolder cardDataListHolder;

    #endregion

    public bool isSpecialCase;

    private async void Awake()
    {
        Instance = this;
        Application.targetFrameRate = 60;
        // Awake is async void, so it returns at this await: Instance is set at once, but the deck
        // and hero data are sent a second later.
        await Task.Delay(1000);
        ShuffleDeckThenSendToServer();
        PlayerDeckManager.Instance.SendHeroDataToServer();
        foreach (var so in PlayerDeckManager.Instance.cardScriptableObjectsList)
        {
            heroCardDataFirst.Add(so);
            // Logs the same first hero entry once for every copied item.
            Debug.Log(PlayerDeckManager.Instance.playerHeroCardData.heroCardDataList[0]);
        }
    }

    #region DeckManagement

    /// <summary>
    /// Only names travel to the server, and the receiver rebuilds each object from its name, so
    /// every name must match an asset under Resources/ScriptableObjects.
    /// </summary>
    private void ShuffleDeckThenSendToServer()
    {
        // Names are collected after Shuffle, so the server receives the list in its post-shuffle
        // order.
        cardDataListFirst.Shuffle();
        cardDataListHolder = new CardDataListHolder();
        cardDataListHolder.list = new List<string>();

        foreach (var c in cardDataListFirst)
        {
            cardDataListHolder.list.Add(c.name);
        }

        NakamaServer.Instance.ServerRPC_SendShuffledDeck(cardDataListHolder);
    }

    /// <summary>
    /// Both lists are cleared first so a new message replaces them. Resources.Load returns null for
    /// an unknown name, and that null is still added, which keeps the two lists aligned.
    /// </summary>
    public void GetCardDataListHolderFromServer(CardDataListHolder cardDataListHolder)
    {
        cardDataListSecondClass.Clear();
        cardDataListSecond.Clear();
        
        for (int i = 0; i < cardDataListHolder.list.Count; i++)
        {
            cardDataListSecondClass.Add(cardDataListHolder.list[i]);
            CardScriptableObjects c =
                Resources.Load<CardScriptableObjects>("ScriptableObjects/" + cardDataListSecondClass[i]);
            Debug.Log("ScriptableObjects/" + cardDataListSecondClass[i]);
            cardDataListSecond.Add(c);
        }
    }

    /// <summary>
    /// The payload is copied into a fresh holder, but heroCardDataSecond is only appended to, so a
    /// repeated message adds the same heroes again.
    /// </summary>
    public void GetHeroCardDataListFromServer(PlayerHeroCardData playerHeroCardData)
    {
        this.playerHeroCardData = new PlayerHeroCardData();
        this.playerHeroCardData.heroCardDataList = new List<string>();
        for (int i = 0; i < playerHeroCardData.heroCardDataList.Count; i++)
        {
            Debug.Log("ScriptableObjects/" + playerHeroCardData.heroCardDataList[i]);
            this.playerHeroCardData.heroCardDataList.Add(playerHeroCardData.heroCardDataList[i]);
            CardScriptableObjects c =
                Resources.Load<CardScriptableObjects>("ScriptableObjects/" + playerHeroCardData.heroCardDataList[i]);
            heroCardDataSecond.Add(c);
        }
    }

    #endregion

    public delegate void AddNewConditionDelegate(CardDebuff cardDebuff);
    public event AddNewConditionDelegate OnAddNewCondition;
    /// <summary>
    /// Does nothing when no handler is subscribed.
    /// </summary>
    public void AddNewCondition(CardDebuff cardDebuff)
    {
        OnAddNewCondition?.Invoke(cardDebuff);
    }
    
    /// <summary>
    /// Both handlers run on every phase change and filter by phase themselves.
    /// </summary>
    private void Start()
    {
        turnManager.OnPhaseChanged += Draw;
        turnManager.OnPhaseChanged += Enable;
    }
    
    private void Enable(Phase phase)
    {
        if (phase != Phase.PreCombat) return;
        SwitchTurnButton.EnableClicking();
    }
    
    /// <summary>
    /// Opening draw: unlike Draw it has no initial delay and uses the first-round draw methods. It
    /// marks the Draw requirement, waits a second, then advances locally.
    /// </summary>
    public async void FirstDraw()
    {
        playerCardManager.DrawAtFirstRound_Player();
        opponentCardManager.DrawAtFirstRound_Opponent();
        
        // CompletePhaseRequirements drops the call unless the current phase is Draw.
        TurnManager.Instance.phaseTransitionController.CompletePhaseRequirements(Phase.Draw, "Draw");
        await Task.Delay(1000);
        TurnManager.Instance.ProgressToNextPhase();
    }
    
    /// <summary>
    /// Same order as FirstDraw: the draw happens first, then the requirement is marked, and only
    /// after a second does the phase advance.
    /// </summary>
    private async void Draw(Phase phase)
    {
        if (phase != Phase.Draw) return;
        
        await Task.Delay(1000);
        playerCardManager.SpawnAndDraw_Player();
        opponentCardManager.SpawnAndDraw_Opponent();
        
        TurnManager.Instance.phaseTransitionController.CompletePhaseRequirements(Phase.Draw, "Draw");
        await Task.Delay(1000);
        TurnManager.Instance.ProgressToNextPhase();
    }
    
    public void ResolveChain()
    {
        chainManager.ResolveChain();
    }
    
    [ButtonField(nameof(WriteToJson), "", 18f)]
    [SerializeField] private EditorAttributes.Void write;

    /// <summary>
    /// Serializes index 1 of each hero list, so both lists need at least two entries or the indexer
    /// throws.
    /// </summary>
    private void WriteToJson()
    {
        File.WriteAllText(Application.streamingAssetsPath + "/FirstPlayerHero.json",
            JsonUtility.ToJson(heroCardDataFirst[1],true));
        File.WriteAllText(Application.streamingAssetsPath + "/SecondPlayerHero.json",
            JsonUtility.ToJson(heroCardDataSecond[1],true));

    }
}
