/*
 * Connects this client to a Nakama server and relays card-game actions between the two players as
 * realtime match-state messages, each tagged with an integer op code. Awake authenticates by
 * device id, opens the socket and registers two listeners; CreateMatch or JoinMatch then sets the
 * shared match, whose Id the sends read, so the ServerRPC_ methods need a match first. Each
 * ServerRPC_ method serializes its argument and sends it, and some apply the same change locally
 * first. HandleReceivedMatchState routes each incoming op code to its ClientRPC_ method, which
 * decodes any UTF-8 JSON payload and queues the game work on UnityMainThreadDispatcher. Receivers
 * convert to their own point of view by swapping player and opponent values or by rewriting Player
 * and Enemy in card object names.
 */
using UnityEngine;
using Nakama;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using Nakama.TinyJson;
using UnityEngine.SceneManagement;
using System;
using System.Text;
using MainMenu;
using Cards;
using EditorAttributes;
using Void = EditorAttributes.Void;

/// <summary>
/// Single networking component kept across scene loads; other scripts reach it through Instance
/// once login has finished.
/// </summary>
public class NakamaServer : MonoBehaviour
{
    /// <summary>
    /// Holds the name used for Nakama's named match: the random number from CreateMatchAsync on the
    /// host, or the room id typed into JoinMatch on the joiner, so both clients pass the same name
    /// to CreateMatchAsync and reach one relayed match.
    /// </summary>
    public string matchName;
    /// <summary>
    /// Lobby roster shown by the lobby panel; it grows from presence joins and player-data
    /// responses and shrinks on presence leaves.
    /// </summary>
    public PlayerList playerList;

    /// <summary>
    /// Connection settings are serialized so they can be set in the Inspector; Login passes scheme,
    /// host, port and key straight to the Nakama client.
    /// </summary>
    [SerializeField] private string scheme = "https";
    [SerializeField] private string host = "game-server.example";
    [SerializeField] private int port = 443;
    [SerializeField] private string key = "defaultkey";
    /// <summary>
    /// Assigned only after Login has completed in Awake, so it is still null while authentication
    /// and socket connection are pending.
    /// </summary>
    public static NakamaServer Instance { get; private set; }

    /// <summary>
    /// The client and socket are created in Login, the session comes from device authentication,
    /// and match is set by JoinMatch or CreateMatchAsync.
    /// </summary>
    private IClient client;
    private ISession session;
    private ISocket socket;
    private IMatch match;

    //Client <-> Server
    private const int HandleRequestPlayerDataOpCode = 2;
    /// <summary>
    /// The request payload is the requester's user id as raw UTF-8 text, and the response payload
    /// is a JSON PlayerData.
    /// </summary>
    private const int HandleResponsePlayerDataOpCode = 3;

    //Play scene stuffs
    private const int StartMatchOpCode = 4;
    /// <summary>
    /// Op codes 20 to 23 are written as literals in their send methods and in the switch of
    /// HandleReceivedMatchState rather than as named constants.
    /// </summary>
    private const int PlaceCardOpCode = 5;
    private const int DrawCardOpCode = 6;
    private const int PlayerJoinRoomOpCode = 10;

    //Notification
    private const int ShowNotificationOpCode = 11;

    //Turn
    private const int SwitchTurnOpCode = 12; //Server sends turn number to both client

    //Player 1 will use this opCode to request getting the coin result from Server
    private const int FlipCoinOpCode = 13; //Player 1 -> Server flip the coin //Server -> Player 2 flip it too
    /// <summary>
    /// The payload is the coin result as JSON number text, read back on the receiver with
    /// Convert.ToInt16.
    /// </summary>
    private const int GetCoinResultOpCode = 14; //Wait for Player 1 to flipCoin => get link from BackendController => Player 2 rollDice

    /// <summary>
    /// Seconds player 2 waits after receiving the coin result before rolling its dice with that
    /// value.
    /// </summary>
    public float waitTime;

    //Combat
    private const int HeroFightOpCode = 16;

    /// <summary>
    /// Carries a ChangedHealthValue as seen by the sender; the receiver swaps its two fields.
    /// </summary>
    private const int ChangeHealthOpCode = 17;
    /// <summary>
    /// Carries a ChangedPowerValue as seen by the sender; the receiver swaps its two fields.
    /// </summary>
    private const int ChangeAttackNumberOpCode = 18;

    private const int AnimateHeroCardQueueUpSkillOpCode = 19;

    //battleSystem
    private const int CardDieOpCode = 24;
    /// <summary>
    /// Battle-system op codes; each must match a case in HandleReceivedMatchState or the message is
    /// dropped there.
    /// </summary>
    private const int DisableSpellCard = 25;
    private const int SetCombatStateOpCode = 26;
    private const int AddDebuffToHeroCard = 27;
    private const int AddBleedToOpponent = 28;
    private const int FlipCardOpCode = 29;
    private const int AddRegen = 30;
    private const int CardTakeDamageOpCode = 31;
    private const int HuntCardOpCode = 32;
    private const int SetProtectOpCode = 33;
    private const int CreateCardOpCode = 34;
    private const int SummonHeroOpCode = 35;

    private const int SendDeckOpCode = 36;
    private const int SendHeroCardDataOpCode = 37;

    private const int CardChangeSubTextOpCode = 38;

    // Event
    public struct Debuff
    {
        /// <summary>
        /// The card object name as the sender sees it; the receiver replaces Enemy with Player in
        /// it before looking the object up.
        /// </summary>
        public string cardName;
        /// <summary>
        /// Appended to the found card's debuff list on the receiver.
        /// </summary>
        public CardDebuff debuff;
    }

    public struct SummonHeroCard
    {
        /// <summary>
        /// Already rewritten from Player to Enemy by ServerRPC_SummonHeroCard, so the receiver uses
        /// it as it arrives.
        /// </summary>
        public string cardName;
    }

    public struct CardChangeSubText
    {
        /// <summary>
        /// Rewritten from Player to Enemy by the sender, so it names the receiver's copy of the
        /// card.
        /// </summary>
        public string cardName;
        /// <summary>
        /// Passed with the card name to the receiver's card manager.
        /// </summary>
        public int value;
    }

    // Event delegate
    public delegate void NakamaServer_PlaceCardDelegate(CardData cardData);
    /// <summary>
    /// Not raised anywhere in the code shown here.
    /// </summary>
    public event NakamaServer_PlaceCardDelegate NakamaServer_OnPlaceCard;

    public delegate void NakamaServer_ShowNotificationDelegate(Notification notification);
    /// <summary>
    /// Raised only on the receiving client by ClientRPC_ShowNotification; the sender's
    /// ServerRPC_ShowNotification does not raise it.
    /// </summary>
    public event NakamaServer_ShowNotificationDelegate NakamaServer_OnShowNotification;

    /// <summary>
    /// Unity doesn't await this async void method, so the lines after Login run once it finishes;
    /// if authentication or connection throws, they don't run and Instance stays null.
    /// </summary>
    private async void Awake()
    {
        await Login();
        Instance = this;
        // Keeps the socket and its event handlers alive when StartGame or ClientRPC_StartMatch
        // load Play_Scene.
        DontDestroyOnLoad(gameObject);
        Debug.developerConsoleVisible = true;
    }
    private async Task Login()
    {
        // Uses Unity's web request adapter, so HTTP calls go through UnityWebRequest.
        client = new Nakama.Client(scheme, host, port, key, UnityWebRequestAdapter.Instance);
        // The socket is created now but only connected after the session exists, because
        // ConnectAsync needs it.
        socket = client.NewSocket();

        // Signs in with the device's unique id, so the same device gets the same account and user
        // id on each launch.
        session = await client.AuthenticateDeviceAsync(SystemInfo.deviceUniqueIdentifier);

        // Handlers are attached before connecting, so presence and state events that arrive right
        // after the connection are not missed.
        SetupSocketListeners();

        // The second argument makes the user appear online.
        await socket.ConnectAsync(session, true);
        // Needs MainMenuManager to exist when login finishes, since the session is shown in its
        // player info UI.
        MainMenuManager.Instance.playerInfoUI.Display(session);
    }
    private void SetupSocketListeners()
    {
        // The lambdas forward to private handlers that then dispatch by op code or queue lobby
        // updates.
        socket.ReceivedMatchPresence += (matchPresence) => HandleReceivedMatchPresenceFromJoinedPlayer(matchPresence);
        socket.ReceivedMatchState += (matchState) => HandleReceivedMatchState(matchState);
    }
    /// <summary>
    /// UI entry point for hosting; nothing is created unless the player's deck selection is full.
    /// </summary>
    public async void CreateMatch()
    {
        if (!PlayerDeckManager.Instance.DoneSelectingFull())
            return;
        await CreateMatchAsync();
    }
    /// <summary>
    /// Calls CreateMatchAsync with the host's room id; because the match is named, this lands in
    /// the host's match, and the data request then goes to players already there.
    /// </summary>
    public async void JoinMatch(string roomId)
    {
        matchName = roomId;
        match = await socket.CreateMatchAsync(roomId);
        await GetDataFromJoinedPlayer();
    }

    /// <summary>
    /// Sends this client's user id; each other member answers with its PlayerData, which
    /// HandlePlayerDataResponse adds to this client's roster.
    /// </summary>
    private async Task GetDataFromJoinedPlayer()
    {
        byte[] payload = Encoding.UTF8.GetBytes(session.UserId);
        await socket.SendMatchStateAsync(match.Id, HandleRequestPlayerDataOpCode, payload);
    }

    #region RoomList
    /// <summary>
    /// Runs straight from the socket callback without the dispatcher, since it only reads the
    /// session and sends over the socket.
    /// </summary>
    private async void HandlePlayerDataRequest(IMatchState matchState)
    {
        string requestingUserId = Encoding.UTF8.GetString(matchState.State);

        // A request carrying this client's own user id is ignored, so a client never answers
        // itself.
        if (requestingUserId == session.UserId)
        {
            return;
        }

        PlayerData playerData = new PlayerData()
        {
            playerId = session.UserId,
            playerName = session.Username
        };

        // The reply is JSON from JsonUtility, which HandlePlayerDataResponse parses back into
        // PlayerData.
        string jsonData = JsonUtility.ToJson(playerData);
        await socket.SendMatchStateAsync(match.Id, HandleResponsePlayerDataOpCode, jsonData);
    }

    /// <summary>
    /// Looks up an entry with the same player name and adds the received data only when that lookup
    /// result is not in the list; if the roster already lists the name, nothing is added.
    /// </summary>
    private void HandlePlayerDataResponse(string jsonData)
    {
        PlayerData receivedPlayerData = JsonUtility.FromJson<PlayerData>(jsonData);

        PlayerData playerDataPlayerList = playerList.players.Find(t => t.playerName == receivedPlayerData.playerName);
        if (!playerList.players.Contains(playerDataPlayerList))
        {
            // The roster change and the lobby redraw are queued so they run on Unity's main
            // thread.
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                playerList.players.Add(receivedPlayerData);
                MainMenuManager.Instance.lobbyPanel.Show(playerList);
            });

            // Logged from the socket callback right away, before the queued add has run.
            Debug.Log($"Received Player Data - Username: {receivedPlayerData.playerName}, User ID: {receivedPlayerData.playerId}");
        }
    }

    /// <summary>
    /// Joins are appended as PlayerData built from the presence, and leaves are removed by matching
    /// the username against playerName; all of it runs on the main thread through the dispatcher.
    /// </summary>
    private void HandleReceivedMatchPresenceFromJoinedPlayer(IMatchPresenceEvent matchPresence)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            foreach (var presence in matchPresence.Joins)
            {
                Debug.Log($"{presence.Username} joined the match");
                var player = new PlayerData()
                {
                    playerName = presence.Username,
                    playerId = presence.UserId
                };
                playerList.players.Add(player);
                MainMenuManager.Instance.lobbyPanel.Show(this.playerList);
            }

            foreach (var left in matchPresence.Leaves)
            {
                Debug.Log($"Player {left.Username} left the match");
                PlayerData playerDataPlayerList = playerList.players.Find(t => t.playerName == left.Username);
                playerList.players.Remove(playerDataPlayerList);
                if (MainMenuManager.Instance) MainMenuManager.Instance.lobbyPanel.Show(this.playerList); // only while the lobby is loaded
            }
        });
    }
    #endregion

    #region RPC - START
    /// <summary>
    /// Waits 1.5 seconds, then tells the other players to start and loads Play_Scene locally.
    /// </summary>
    public async void StartGame()
    {
        await Task.Delay(1500);
        await ServerRPC_StartMatch();
        await Task.Delay(5000);
    }
    private async Task ServerRPC_StartMatch()
    {
        // The start message is sent before the local scene load; receivers load Play_Scene in
        // ClientRPC_StartMatch, and this object survives the load through DontDestroyOnLoad.
        await socket.SendMatchStateAsync(match.Id, StartMatchOpCode, "");
        SceneManager.LoadScene("Play_Scene");
    }
    private void ClientRPC_StartMatch()
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            SceneManager.LoadScene("Play_Scene");
        });
    }
    #endregion

    #region  Draw Card
    /// <summary>
    /// Draws on this client first, then tells the opponent to run the same FirstDraw.
    /// </summary>
    public async Task ServerRPC_DrawCard()
    {
        GameManager.Instance.FirstDraw();
        await socket.SendMatchStateAsync(match.Id, DrawCardOpCode, "");
    }
    private void ClientRPC_DrawCard()
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            GameManager.Instance.FirstDraw();
        });
    }
    #endregion

    #region  Place Card
    /// <summary>
    /// Serializes the card into a dictionary for TinyJson's JsonWriter: enums become ints and the
    /// trait list becomes a list of ints. The receiver parses it with JsonUtility into CardData,
    /// which matches by field name, so each key must equal a CardData field name; CardData fields
    /// not listed arrive with default values.
    /// </summary>
    public async Task ServerRPC_PlaceCard(CardData cardData)
    {
        Debug.Log(cardData.userID + " place a card");

        var sendableData = new Dictionary<string, object>
        {
            { "cardType", (int)cardData.cardType },
            { "trait", cardData.trait.Select(t => (int)t).ToList() },
            { "element", (int)cardData.element },
            { "spellType", (int)cardData.spellType },
            { "name", cardData.name },
            { "id", cardData.id },
            { "parentName", cardData.parentName },
            { "isPlayer", cardData.isPlayer },
            { "userID", cardData.userID },
            { "power", cardData.power },
            { "spellSkill", cardData.spellSkill },
            { "mainSkill", cardData.mainSkill },
            { "subSkill", cardData.subSkill },
            { "health", cardData.health }
        };

        string state = JsonWriter.ToJson(sendableData);
        await socket.SendMatchStateAsync(match.Id, PlaceCardOpCode, state);
    }
    private void ClientRPC_PlaceCard(IMatchState matchState)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            var json = Encoding.UTF8.GetString(matchState.State);
            var cardData = JsonUtility.FromJson<CardData>(json);

            // The opponent's card is handed to the receiver's playerCardManager, which is expected
            // to show it on the opponent's side.
            GameManager.Instance.playerCardManager.SendEvent_OpponentPlayCard(cardData); // Mirror
        });
    }
    #endregion

    #region Send Notifications
    /// <summary>
    /// Sends the notification only to the other players; this client's OnShowNotification event is
    /// not raised here.
    /// </summary>
    public async Task ServerRPC_ShowNotification(Notification notification)
    {
        var state = JsonWriter.ToJson(notification);
        await socket.SendMatchStateAsync(match.Id, ShowNotificationOpCode, state);
    }
    private void ClientRPC_ShowNotification(IMatchState matchState)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            var json = Encoding.UTF8.GetString(matchState.State);
            Notification notification = JsonUtility.FromJson<Notification>(json);

            NakamaServer_OnShowNotification?.Invoke(notification); // Mirror
        });
    }
    #endregion

    #region Pass Turn
    /// <summary>
    /// Changes nothing locally; the receiver updates the turn icon and applies the TurnData through
    /// TurnManager.
    /// </summary>
    public async Task ServerRPC_PassTurn(TurnData turnData)
    {
        var state = JsonWriter.ToJson(turnData);
        await socket.SendMatchStateAsync(match.Id, SwitchTurnOpCode, state);
    }
    private void ClientRPC_GetTurn(IMatchState matchState)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            //Change color of button next turn
            SwitchTurnButton.Instance.ChangeTurnIcon_Server();

            //Change turn state of both client
            var json = Encoding.UTF8.GetString(matchState.State);
            // TurnData is written by JsonWriter and read by JsonUtility, so its field names must
            // match on both ends.
            TurnData turnData = JsonUtility.FromJson<TurnData>(json);
            TurnManager.Instance.GetTurn(turnData);
        });
    }
    #endregion

    #region Pass selected Hero CardData

    // If dont this : Hero skill -> playerEnter skill lead to complete loss of opponentSelectedHeroCardData
    // Why? The skill change whole CardData, eg: set power to 0, the client itselft knows its own power value = 0
    // But opponenentextBox, which should have power value = power value at the time of passing, dont have it.
    // Thus, when the client receives opponentSelectedHeroCardData, it receives it with default data, lose the at the turn passing point moment data
    public async Task ServerRPC_PassSelectedHeroCardData(CardData cardData)
    {
        // Sends the whole CardData through JsonUtility on op code 23, which
        // HandleReceivedMatchState routes to ClientRPC_GetSelectedHeroCardData.
        var state = JsonUtility.ToJson(cardData);
        await socket.SendMatchStateAsync(match.Id, 23, state);
    }
    private void ClientRPC_GetSelectedHeroCardData(IMatchState matchState)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            //Change turn state of both client
            var json = Encoding.UTF8.GetString(matchState.State);
            CardData cardData = JsonUtility.FromJson<CardData>(json);
            // Stores the card as the opponent's selected hero as it was when sent.
            TurnManager.Instance.GetOpponentSelectedHeroCardData(cardData);
        });
    }
    #endregion

    #region Flip Coin
    /// <summary>
    /// Flips the coin locally first, then tells the opponent to run the same flip.
    /// </summary>
    public async Task ServerRPC_FlipCoin()
    {
        CardHolderManager.Instance.FlipCoin();
        await socket.SendMatchStateAsync(match.Id, FlipCoinOpCode, "");
    }
    private void ClientRPC_FlipCoin() //Player 2 received signal to flipCoin too
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            Debug.Log("roll dice opponent");
            CardHolderManager.Instance.FlipCoin();
        });
    }

    #endregion

    #region Dice roll result
    /// <summary>
    /// JsonWriter turns the int into number text; for example a result of 1 is sent as 1 and read
    /// back with Convert.ToInt16.
    /// </summary>
    public async Task ServerRPC_GetDiceResult(int coinResult)
    {
        var state = JsonWriter.ToJson(coinResult);
        await socket.SendMatchStateAsync(match.Id, GetCoinResultOpCode, state);
    }
    private void ClientRPC_Player2ReceiveDiceResult(IMatchState matchState) //Player 2 receive coinResult
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            // The coroutine is started from the main-thread queue; its local function captures
            // matchState and decodes the payload only after the wait.
            StartCoroutine(RollDiceAfterWait());
            System.Collections.IEnumerator RollDiceAfterWait()
            {
                yield return new WaitForSeconds(waitTime);
                var json = Encoding.UTF8.GetString(matchState.State);
                // Convert.ToInt16 parses the number text; a value outside the short range would
                // throw.
                PlaySceneManager.Instance.diceRollingCanvas.RollDice(Convert.ToInt16(json));
            }
        });
    }
    #endregion

    #region COMBAT
    /// <summary>
    /// Sends an empty payload on HeroFightOpCode; the receiving handler ignores the payload.
    /// </summary>
    public async Task ServerRPC_Combat()
    {
        await socket.SendMatchStateAsync(match.Id, HeroFightOpCode, "");
    }
    private void ClientRPC_Combat()
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
        });
    }

    /// <summary>
    /// Applies the values locally as the sender sees them, then sends them so the opponent can
    /// mirror them.
    /// </summary>
    public async Task ServerRPC_ChangeHealth(ChangedHealthValue value)
    {
        HealthManager.Instance.SetPlayersHealth(value.playersHealth);
        HealthManager.Instance.SetOpponentHealth(value.opponentsHealth);

        var state = JsonWriter.ToJson(value);
        await socket.SendMatchStateAsync(match.Id, ChangeHealthOpCode, state);
    }
    private void ClientRPC_ChangeHealth(IMatchState matchState)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            var json = Encoding.UTF8.GetString(matchState.State);
            ChangedHealthValue value = JsonUtility.FromJson<ChangedHealthValue>(json);
            // Swaps the two values for the receiver's view; for example the sender's playersHealth
            // 20 and opponentsHealth 15 become player 15 and opponent 20 here.
            HealthManager.Instance.SetPlayersHealth(value.opponentsHealth);
            HealthManager.Instance.SetOpponentHealth(value.playersHealth);
        });
    }

    /// <summary>
    /// Changes both power displays locally with the sender's values, then sends the same pair.
    /// </summary>
    public async Task ServerRPC_ChangeAttackNumber(ChangedPowerValue value)
    {
        CombatManager.Instance.playerPower.ChangePower(value.changedPlayerPowerValue);
        CombatManager.Instance.opponentPower.ChangePower(value.changedOpponentPowerValue);

        var state = JsonWriter.ToJson(value);
        await socket.SendMatchStateAsync(match.Id, ChangeAttackNumberOpCode, state);
    }
    private void ClientRPC_ChangeAttackNumber(IMatchState matchState) //Player 2 received action to change Health
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            var json = Encoding.UTF8.GetString(matchState.State);
            ChangedPowerValue value = JsonUtility.FromJson<ChangedPowerValue>(json);
            // Swaps sides as in ClientRPC_ChangeAttackNumber's health counterpart: the sender's
            // opponent power becomes this client's player power and the other way around.
            CombatManager.Instance.playerPower.ChangePower(value.changedOpponentPowerValue);
            CombatManager.Instance.opponentPower.ChangePower(value.changedPlayerPowerValue);
        });
    }
    #endregion

    #region Chain
    public async Task ServerRPC_SpawnChainEffect(CardData cardData)
    {
        // Sends the full CardData through JsonUtility.
        var state = JsonUtility.ToJson(cardData);
        await socket.SendMatchStateAsync(match.Id, AnimateHeroCardQueueUpSkillOpCode, state);
    }
    private void ClientRPC_SpawnChainEffect(IMatchState matchState)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            var json = Encoding.UTF8.GetString(matchState.State);
            CardData cardData = JsonUtility.FromJson<CardData>(json);

            // Builds the card's scene object name and rewrites Player to Enemy to find the
            // receiver's copy of the sender's card; GameObject.Find needs that object to exist,
            // otherwise GetComponent is called on null.
            string cardName = CardDataConverter.CardName(cardData).Replace("Player", "Enemy");
            Card selectedCardBefore = GameObject.Find(cardName).GetComponent<Card>();
            PlaySceneManager.Instance.chainManager.SpawnChainEffect(selectedCardBefore);
        });
    }
    #endregion

    #region ServerRPC_PhaseUpdate
    public async Task ServerRPC_ProgressToNextPhase()
    {
        // Op code 20 carries no data; the receiver advances TurnManager by one phase.
        await socket.SendMatchStateAsync(match.Id, 20, "");
    }
    private void ClientRPC_ProgressToNextPhase()
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            TurnManager.Instance.ProgressToNextPhase();
        });
    }

    public async Task ServerRPC_CompletePhaseRequirements(bool complete)
    {
        // The flag is sent as JSON true or false text, which Convert.ToBoolean parses on the
        // receiver.
        var state = JsonWriter.ToJson(complete);
        await socket.SendMatchStateAsync(match.Id, 21, state);
    }
    private void ClientRPC_CompletePhaseRequirements(IMatchState matchState)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            var json = Encoding.UTF8.GetString(matchState.State);
            bool complete = Convert.ToBoolean(json);

            // True marks the opponent's phase requirements as complete, false undoes that mark.
            if (complete)
            {
                TurnManager.Instance.phaseTransitionController.OpponentCompletePhaseRequirements();
            }
            else
            {
                TurnManager.Instance.phaseTransitionController.OpponentUndoCompletePhaseRequirements();
            }
        });
    }
    #endregion

    #region ResolveChain
    public async Task ServerRPC_ResolveChain()
    {
        // Resolves the chain on this client first, then sends op code 22 so the opponent resolves
        // it too.
        GameManager.Instance.ResolveChain();
        await socket.SendMatchStateAsync(match.Id, 22, "");
    }
    private void ClientRPC_ResolveChain()
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            GameManager.Instance.ResolveChain();
        });
    }
    #endregion

    //battleSystem
    #region CardDie
    public async Task ServerRPC_CardDie(CardData cardData)
    {
        // Same dictionary layout as ServerRPC_PlaceCard, so the keys must keep matching CardData
        // field names for JsonUtility on the receiver.
        var sendableData = new Dictionary<string, object>
        {
            { "cardType", (int)cardData.cardType },
            { "trait", cardData.trait.Select(t => (int)t).ToList() },
            { "element", (int)cardData.element },
            { "spellType", (int)cardData.spellType },
            { "name", cardData.name },
            { "id", cardData.id },
            { "parentName", cardData.parentName },
            { "isPlayer", cardData.isPlayer },
            { "userID", cardData.userID },
            { "power", cardData.power },
            { "spellSkill", cardData.spellSkill },
            { "mainSkill", cardData.mainSkill },
            { "subSkill", cardData.subSkill },
            { "health", cardData.health }
        };

        var state = JsonWriter.ToJson(sendableData);
        await socket.SendMatchStateAsync(match.Id, CardDieOpCode, state);
    }
    private void ClientRPC_CardDie(IMatchState matchState)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            var json = Encoding.UTF8.GetString(matchState.State);
            var cardData = JsonUtility.FromJson<CardData>(json);

            // The received card is passed to playerCardManager.DestroyCard on the receiver.
            GameManager.Instance.playerCardManager.DestroyCard(cardData);
        });
    }
    #endregion

    #region Add Disable Condition For SpellCards
    public async Task ServerRPC_AddDisableConditionForSpellCards(CardDebuff cardDebuff)
    {
        // Adds the condition locally, then sends the same CardDebuff so the receiver adds it
        // through GameManager too.
        GameManager.Instance.AddNewCondition(cardDebuff);
        var state = JsonWriter.ToJson(cardDebuff);
        await socket.SendMatchStateAsync(match.Id, DisableSpellCard, state);
    }
    private void ClientRPC_AddDisableConditionForSpellCards(IMatchState matchState)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            var json = Encoding.UTF8.GetString(matchState.State);
            CardDebuff cardDebuff = JsonUtility.FromJson<CardDebuff>(json);
            GameManager.Instance.AddNewCondition(cardDebuff);
        });
    }
    #endregion

    #region Set Combat State
    public async Task ServerRPC_SetCombatState(bool isAttackState)
    {
        // Sends the flag without applying anything locally.
        var state = JsonWriter.ToJson(isAttackState);
        await socket.SendMatchStateAsync(match.Id, SetCombatStateOpCode, state);
    }
    private void ClientRPC_SetCombatState(IMatchState matchState)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            var json = Encoding.UTF8.GetString(matchState.State);
            bool isAttackState = Convert.ToBoolean(json);

            // The flag is applied as sent, without inversion: true sets the attack state, false
            // the defense state.
            if (isAttackState)
            {
                CombatManager.Instance.SetAttackState();
            }
            else
            {
                CombatManager.Instance.SetDefenseState();
            }
        });
    }
    #endregion

    #region Add Debuff To HeroCard
    public async Task ServerRPC_AddDebuffToOpponentHeroCard(Debuff debuff)
    {

        // The debuff struct is sent with the card name as the sender sees it.
        var state = JsonWriter.ToJson(debuff);
        await socket.SendMatchStateAsync(match.Id, AddDebuffToHeroCard, state);
    }
    private void ClientRPC_AddDebuffToOpponentHeroCard(IMatchState matchState)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            var json = Encoding.UTF8.GetString(matchState.State);
            Debuff structData = JsonUtility.FromJson<Debuff>(json);

            // Rewrites Enemy to Player so the name points at the receiver's own card;
            // GameObject.Find then needs that object to exist.
            var enemyCardName = structData.cardName.Replace("Enemy", "Player");

            Card selectedCardBefore = GameObject.Find(enemyCardName).GetComponent<Card>();
            // Mutates the CardData returned by GetCardData, adding the debuff to that card's list.
            selectedCardBefore.GetCardData().cardDebuffList.Add(structData.debuff);
        });
    }
    #endregion

    #region Add Damage To HeroCard
    public async Task ServerRPC_DealDamageToOpponent(int amount)
    {
        // The same amount goes to SetOpponentHealth here and to SetPlayersHealth on the receiver,
        // so both clients apply it to the receiving player.
        HealthManager.Instance.SetOpponentHealth(amount);
        var state = JsonWriter.ToJson(amount);
        await socket.SendMatchStateAsync(match.Id, AddBleedToOpponent, state);
    }
    private void ClientRPC_DealDamageToOpponent(IMatchState matchState)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            var json = Encoding.UTF8.GetString(matchState.State);
            // Parsed as a short with Convert.ToInt16 and widened to int.
            int amount = Convert.ToInt16(json);
            HealthManager.Instance.SetPlayersHealth(amount);
        });
    }
    #endregion

    #region Flip Card
    public async Task ServerRPC_FlipCard(CardData cardData)
    {
        // Nothing is flipped locally; only the receiver flips its copy.
        var state = JsonUtility.ToJson(cardData);
        await socket.SendMatchStateAsync(match.Id, FlipCardOpCode, state);
    }
    private void ClientRPC_FlipCard(IMatchState matchState)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            var json = Encoding.UTF8.GetString(matchState.State);
            var cardData = JsonUtility.FromJson<CardData>(json);

            // The receiver looks up its copy as SpellCard_Enemy_ followed by the card name and
            // flips that card's sprite.
            string spellCardName = $"SpellCard_Enemy_{cardData.name}";
            Card selectedSpell = GameObject.Find(spellCardName).GetComponent<Card>();
            selectedSpell.slot.cardVisual.CardSprite().Flip();
        });
    }
    #endregion

    #region Add Regen To HeroCard
    public async Task ServerRPC_AddRegen()
    {
        // Marks this client's own health as regenerating, while the receiver marks its opponent
        // health, which is the same player.
        HealthManager.Instance.playerHealth.isRegenerating = true;
        await socket.SendMatchStateAsync(match.Id, AddRegen, "");
    }
    private void ClientRPC_AddRegen()
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            HealthManager.Instance.opponentHealth.isRegenerating = true;
        });
    }
    #endregion

    #region Card Taken Damage
    public async Task ServerRPC_CardTakeDamage(CardData cardData)
    {
        // Same key layout as ServerRPC_PlaceCard; the receiver passes the parsed card to
        // CardTakeDamage.
        var sendableData = new Dictionary<string, object>
        {
            { "cardType", (int)cardData.cardType },
            { "trait", cardData.trait.Select(t => (int)t).ToList() },
            { "element", (int)cardData.element },
            { "spellType", (int)cardData.spellType },
            { "name", cardData.name },
            { "id", cardData.id },
            { "parentName", cardData.parentName },
            { "isPlayer", cardData.isPlayer },
            { "userID", cardData.userID },
            { "power", cardData.power },
            { "spellSkill", cardData.spellSkill },
            { "mainSkill", cardData.mainSkill },
            { "subSkill", cardData.subSkill },
            { "health", cardData.health }
        };

        var state = JsonWriter.ToJson(sendableData);
        await socket.SendMatchStateAsync(match.Id, CardTakeDamageOpCode, state);
    }
    private void ClientRPC_CardTakeDamage(IMatchState matchState)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            var json = Encoding.UTF8.GetString(matchState.State);
            var cardData = JsonUtility.FromJson<CardData>(json);

            GameManager.Instance.playerCardManager.CardTakeDamage(cardData);
        });
    }
    #endregion

    #region Hunt Card

    public async Task ServerRPC_HuntCard(CardData huntedCardData)
    {
        // Same key layout as ServerRPC_PlaceCard, built from the hunted card.
        var sendableData = new Dictionary<string, object>
        {
            { "cardType", (int)huntedCardData.cardType },
            { "trait", huntedCardData.trait.Select(t => (int)t).ToList() },
            { "element", (int)huntedCardData.element },
            { "spellType", (int)huntedCardData.spellType },
            { "name", huntedCardData.name },
            { "id", huntedCardData.id },
            { "parentName", huntedCardData.parentName },
            { "isPlayer", huntedCardData.isPlayer },
            { "userID", huntedCardData.userID },
            { "power", huntedCardData.power },
            { "spellSkill", huntedCardData.spellSkill },
            { "mainSkill", huntedCardData.mainSkill },
            { "subSkill", huntedCardData.subSkill },
            { "health", huntedCardData.health }
        };

        var state = JsonWriter.ToJson(sendableData);
        await socket.SendMatchStateAsync(match.Id, HuntCardOpCode, state);
    }
    private void ClientRPC_HuntCard(IMatchState matchState)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            var json = Encoding.UTF8.GetString(matchState.State);
            var cardData = JsonUtility.FromJson<CardData>(json);

            GameManager.Instance.playerCardManager.HuntCard(cardData);
        });
    }
    #endregion

    #region SetProtect
    public async Task ServerRPC_SetProtect(bool protect)
    {
        // Sends the flag without changing anything locally.
        var state = JsonWriter.ToJson(protect);
        await socket.SendMatchStateAsync(match.Id, SetProtectOpCode, state);
    }
    private void ClientRPC_SetProtect(IMatchState matchState)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            var json = Encoding.UTF8.GetString(matchState.State);
            bool protect = Convert.ToBoolean(json);
            // Applies the flag to the receiver's opponent health, which stands for the sender.
            HealthManager.Instance.opponentHealth.isProtected = protect;
        });
    }
    #endregion

    #region CreateCard
    public async Task ServerRPC_CreateCard(CardData cardData)
    {
        // Same key layout as ServerRPC_PlaceCard; the receiver creates the card through
        // opponentCardManager.
        var sendableData = new Dictionary<string, object>
        {
            { "cardType", (int)cardData.cardType },
            { "trait", cardData.trait.Select(t => (int)t).ToList() },
            { "element", (int)cardData.element },
            { "spellType", (int)cardData.spellType },
            { "name", cardData.name },
            { "id", cardData.id },
            { "parentName", cardData.parentName },
            { "isPlayer", cardData.isPlayer },
            { "userID", cardData.userID },
            { "power", cardData.power },
            { "spellSkill", cardData.spellSkill },
            { "mainSkill", cardData.mainSkill },
            { "subSkill", cardData.subSkill },
            { "health", cardData.health }
        };

        var state = JsonWriter.ToJson(sendableData);
        await socket.SendMatchStateAsync(match.Id, CreateCardOpCode, state);
    }
    private void ClientRPC_CreateCard(IMatchState matchState)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            var json = Encoding.UTF8.GetString(matchState.State);
            var cardData = JsonUtility.FromJson<CardData>(json);

            GameManager.Instance.opponentCardManager.CreateCard(cardData);
        });
    }
    #endregion

    #region HeroCard
    public async Task ServerRPC_SummonHeroCard(string cardName)
    {
        // Rewrites Player to Enemy before sending, so the receiver can pass the name straight to
        // opponentCardManager.
        var data = new SummonHeroCard()
        {
            cardName = cardName.Replace("Player", "Enemy")
        };

        var state = JsonWriter.ToJson(data);
        await socket.SendMatchStateAsync(match.Id, SummonHeroOpCode, state);
    }
    private void ClientRPC_SummonHeroCard(IMatchState matchState)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            var json = Encoding.UTF8.GetString(matchState.State);
            SummonHeroCard structData = JsonUtility.FromJson<SummonHeroCard>(json);
            GameManager.Instance.opponentCardManager.SummonHeroCard(structData.cardName);
        });
    }
    #endregion

    #region  Deck
    public async Task ServerRPC_SendShuffledDeck(CardDataListHolder cardDataListHolder)
    {
        Debug.Log("send");
        // JsonWriter output is parsed by JsonUtility on the receiver, so CardDataListHolder's
        // field names must serialize the same way on both ends.
        var state = JsonWriter.ToJson(cardDataListHolder);
        await socket.SendMatchStateAsync(match.Id, SendDeckOpCode, state);
    }
    private void ClientRPC_GetShuffledDeck(IMatchState matchState)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            Debug.Log("receive");
            var json = Encoding.UTF8.GetString(matchState.State);
            var cardDataListHolder = JsonUtility.FromJson<CardDataListHolder>(json);
            GameManager.Instance.GetCardDataListHolderFromServer(cardDataListHolder);
        });
    }
    #endregion

    #region HeroCardData
    public async Task ServerRPC_SendHeroData(PlayerHeroCardData playerHeroCardData)
    {
        Debug.Log("send");
        // Sent the same way as the deck, with JsonUtility parsing PlayerHeroCardData on the
        // receiver.
        var state = JsonWriter.ToJson(playerHeroCardData);
        await socket.SendMatchStateAsync(match.Id, SendHeroCardDataOpCode, state);
    }
    private void ClientRPC_GetHeroData(IMatchState matchState)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            Debug.Log("receive");
            var json = Encoding.UTF8.GetString(matchState.State);
            var playerHeroCardData = JsonUtility.FromJson<PlayerHeroCardData>(json);
            GameManager.Instance.GetHeroCardDataListFromServer(playerHeroCardData);
        });
    }
    #endregion

    #region CardChangeSubText
    public async Task ServerRPC_CardChangeSubText(CardData cardData, int value)
    {
        // The name is rewritten on the sender side, so the receiver gets the name of its copy of
        // the card.
        var data = new CardChangeSubText
        {
            cardName = CardDataConverter.CardName(cardData).Replace("Player", "Enemy"),
            value = value
        };

        var state = JsonWriter.ToJson(data);
        await socket.SendMatchStateAsync(match.Id, CardChangeSubTextOpCode, state);
    }
    private void ClientRPC_CardChangeSubText(IMatchState matchState)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            var json = Encoding.UTF8.GetString(matchState.State);
            CardChangeSubText cardChangeSubText = JsonUtility.FromJson<CardChangeSubText>(json);
            // The receiver applies the change through CardHolderManager's playerCardManager.
            CardHolderManager.Instance.playerCardManager.CardChangeSubText(cardChangeSubText);
        });
    }
    #endregion

    #region HandleReceivedMatchState
    /// <summary>
    /// Routes each incoming message by op code; an op code with no case is ignored. Player-data
    /// requests are handled right away, and every other case either queues its work on the main
    /// thread or does nothing.
    /// </summary>
    private void HandleReceivedMatchState(IMatchState matchState)
    {
        switch (matchState.OpCode)
        {
            case HandleRequestPlayerDataOpCode:
                HandlePlayerDataRequest(matchState);
                break;
            case HandleResponsePlayerDataOpCode:
                // The response payload is decoded to text here, so HandlePlayerDataResponse
                // receives the JSON string instead of the match state.
                HandlePlayerDataResponse(Encoding.UTF8.GetString(matchState.State));
                break;

            case PlaceCardOpCode:
                ClientRPC_PlaceCard(matchState);
                break;
            case StartMatchOpCode:
                ClientRPC_StartMatch();
                break;
            case DrawCardOpCode:
                ClientRPC_DrawCard();
                break;
            case FlipCoinOpCode:
                ClientRPC_FlipCoin();
                break;
            case GetCoinResultOpCode:
                ClientRPC_Player2ReceiveDiceResult(matchState);
                break;
            case ShowNotificationOpCode:
                ClientRPC_ShowNotification(matchState);
                break;
            case SwitchTurnOpCode:
                ClientRPC_GetTurn(matchState);
                break;
            case HeroFightOpCode:
                ClientRPC_Combat();
                break;
            case ChangeHealthOpCode:
                ClientRPC_ChangeHealth(matchState);
                break;
            case ChangeAttackNumberOpCode:
                ClientRPC_ChangeAttackNumber(matchState);
                break;
            case AnimateHeroCardQueueUpSkillOpCode:
                ClientRPC_SpawnChainEffect(matchState);
                break;
            case 20:
                ClientRPC_ProgressToNextPhase();
                break;
            case 21:
                ClientRPC_CompletePhaseRequirements(matchState);
                break;
            case 22:
                ClientRPC_ResolveChain();
                break;

            case 23:
                ClientRPC_GetSelectedHeroCardData(matchState);
                break;


            //battleSystem
            case CardDieOpCode:
                ClientRPC_CardDie(matchState);
                break;
            case DisableSpellCard:
                ClientRPC_AddDisableConditionForSpellCards(matchState);
                break;
            case SetCombatStateOpCode:
                ClientRPC_SetCombatState(matchState);
                break;
            case AddDebuffToHeroCard:
                ClientRPC_AddDebuffToOpponentHeroCard(matchState);
                break;
            case AddBleedToOpponent:
                ClientRPC_DealDamageToOpponent(matchState);
                break;
            case FlipCardOpCode:
                ClientRPC_FlipCard(matchState);
                break;
            case AddRegen:
                ClientRPC_AddRegen();
                break;
            case CardTakeDamageOpCode:
                ClientRPC_CardTakeDamage(matchState);
                break;
            case HuntCardOpCode:
                ClientRPC_HuntCard(matchState);
                break;
            case SetProtectOpCode:
                ClientRPC_SetProtect(matchState);
                break;
            case CreateCardOpCode:
                ClientRPC_CreateCard(matchState);
                break;
            case SummonHeroOpCode:
                ClientRPC_SummonHeroCard(matchState);
                break;
            case SendDeckOpCode:
                ClientRPC_GetShuffledDeck(matchState);
                break;
            case SendHeroCardDataOpCode:
                ClientRPC_GetHeroData(matchState);
                break;
            case CardChangeSubTextOpCode:
                ClientRPC_CardChangeSubText(matchState);
                break;
        }
    }
    #endregion

    /// <summary>
    /// EditorAttributes draws an Inspector button that calls the named method; the Void field only
    /// holds the button.
    /// </summary>
    [ButtonField("SeeUserPresences", height: 18)]
    [SerializeField] private Void seeUserPresencesButton;
    /// <summary>
    /// Logs the match's current presences numbered from 1; it reads match, so a match must have
    /// been created or joined.
    /// </summary>
    void SeeUserPresences()
    {
        int i = 0;
        foreach (var presence in match.Presences)
        {
            i++;
            Debug.Log($"Player {i} {presence.Username}");
        }
    }

    /// <summary>
    /// These buttons call the send methods directly by name, so they need a connected socket and a
    /// match, which exist only after login and create or join.
    /// </summary>
    [ButtonField("ServerRPC_StartMatch", height: 18)]
    [SerializeField] private Void startMatchButton;

    [ButtonField("ServerRPC_DrawCard", height: 18)]
    [SerializeField] private Void drawCardButton;

    [ButtonField("ServerRPC_FlipCoin", height: 18)]
    [SerializeField] private Void flipCoinButton;

    [ButtonField("ServerRPC_ResolveChain", height: 18)]
    [SerializeField] private Void resolveChainButton;
    private async Task CreateMatchAsync()
    {
        // The int overload of Random.Range excludes its upper bound, so the name falls between
        // 100000 and 999998 and always has six digits.
        int randomMatchNumber = UnityEngine.Random.Range(100000, 999999);
        matchName = randomMatchNumber.ToString();
        // The host creates the named match; a joiner who enters this number in JoinMatch reaches
        // the same match.
        var createdMatch = await socket.CreateMatchAsync(matchName);

        // Every send reads match.Id, so ServerRPC_ methods can only run after this assignment.
        match = createdMatch;
        Debug.Log($"Match name: {matchName}");
    }
}
