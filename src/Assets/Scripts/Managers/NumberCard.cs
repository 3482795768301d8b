/*
 * Number card whose power is added to the player's or opponent's power total when it is dropped.
 * Playing as the player also switches the combat state to Attack and sends that state to the
 * server. PassCondition lets the card be played freely while the special-case flag is set or
 * before the first number card, and otherwise only in one narrow combination. A hold of 0.5 to 1
 * second that is not a drag opens the card's detail view.
 */
using System.Threading.Tasks;
using Cards;
using EditorAttributes;
using UnityEngine;
using UnityEngine.EventSystems;

public class NumberCard : Card
{
    [ButtonField(nameof(Die), "", 18f)]
    [SerializeField] private EditorAttributes.Void kill;

    public override CardData GetCardData()
    {
        return cardData;
    }

    private void Awake()
    {
        // OnPointerUp reads the Slot's wasDragged to skip taps that ended a drag.
        slot = GetComponent<Slot>();
    }

    public override async void Initialize(CardData cardData)
    {
        // The debuff list is reset on the passed object itself, before it is stored.
        cardData.cardDebuffList = new();
        this.cardData = cardData;
        // Async void, so callers do not wait; the name changes a second later, for example to
        // "NumberCard_Player_<first trait>_3" for a player card of power 3.
        await Task.Delay(1000);

        name = cardData.isPlayer
            ? $"NumberCard_Player_{cardData.trait[0]}_{cardData.power}"
            : $"NumberCard_Enemy_{cardData.trait[0]}_{cardData.power}";
    }

    private async void ChangePower(bool fromPlayer)
    {
        if (fromPlayer)
        {
            // Only the player's side changes the local combat state and calls the server.
            CombatManager.Instance.playerPower.ChangePower(cardData.power);
            CombatManager.Instance.playerState = CombatManager.State.Attack;
            await NakamaServer.Instance.ServerRPC_SetCombatState(true);
        }
        else
        {
            CombatManager.Instance.opponentPower.ChangePower(cardData.power);
        }
    }

    public override async Task PerformEffect()
    {
    }

    public override bool PassCondition()
    {
        // Without a special case, the first number card of a turn always passes.
        if (GameManager.Instance.isSpecialCase) return true;
        if (!CardHolderManager.Instance.numberCardHolder.HasPlayedFirstNumberCard())
        {
            return true;
        }

        NumberCard firstPlayedCard =
            CardHolderManager.Instance.numberCardHolder.Cards()[0] as NumberCard; // card played first

        bool subSkillIsExist = CombatManager.Instance.GetPlayerHeroCard().cardData.subSkill.Length > 0;
        bool firstCardIsBasic = firstPlayedCard.cardData.power == 1;
        bool firstCardIsSameTrait =
            CombatManager.Instance.GetPlayerHeroCard().cardData.trait.Contains(firstPlayedCard.cardData.trait[0]);
        if (firstCardIsSameTrait)
        {
            Debug.Log("First card played is same trait");
        }
        else
        {
            Debug.Log("First card played is not same trait");
        }

        bool thisCardIsBasic = cardData.power == 1;
        bool thisCardIsSameTrait =
            CombatManager.Instance.GetPlayerHeroCard().cardData.trait.Contains(cardData.trait[0]);
        if (thisCardIsSameTrait)
        {
            Debug.Log("This card played is same trait");
        }
        else
        {
            Debug.Log("This card played is not same trait");
        }

        // For example, a first card and this card both of power 1, both matching a hero trait,
        // with a non-empty hero sub-skill, give true; any power above 1 gives false.
        if (firstCardIsBasic && firstCardIsSameTrait && thisCardIsBasic && thisCardIsSameTrait && subSkillIsExist)
            return true;
        return false;
    }

    public override void AddDebuff(CardDebuff newDebuff)
    {
    }

    public override void ExecuteWhenGetDropped(bool fromPlayer)
    {
        ChangePower(fromPlayer);
        // ChangePower is not awaited, so the flag is cleared before the server call completes.
        GameManager.Instance.isSpecialCase = false;
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        pointerDownTime = Time.time;
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        if (slot.wasDragged) return;
        pointerUpTime = Time.time;
        Debug.Log(pointerUpTime - pointerDownTime);
        // A hold of 0.7 s shows details, while 0.3 s or 1.2 s does nothing.
        if (pointerUpTime - pointerDownTime > 0.5f && pointerUpTime - pointerDownTime < 1f)
        {
            CardDetail.Instance.Show(this);
        }
    }
}
