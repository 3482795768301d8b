/*
 * Queues card effects into a chain during play. When the turn manager enters the Effect phase, it
 * disables the turn switch, resolves the chain and advances to the next phase. Each spawned effect
 * pairs a card with a visual entry at the same index in two parallel lists.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using EditorAttributes;
using UnityEngine;
using UnityEngine.EventSystems;

public class ChainManager : MonoBehaviour
{
    public static ChainManager Instance { get; private set; }
    public List<Card> cardEffectsList;
    public List<ChainEffect> effectGameObjectsList;

    [Space]
    public ChainEffect chainEffect;

    public RectTransform chainEffectSpawnSection;

    [ButtonField(nameof(ResolveChain))]
    [SerializeField] private Void resolveChain;

    void Awake()
    {
        // DontDestroyOnLoad applies only to root objects, so the object is detached from its
        // parent first.
        transform.SetParent(null);
        DontDestroyOnLoad(this);
        Instance = this;
    }
    void Start()
    {
        // Subscribing in Start rather than Awake lets other objects' Awake run first, so
        // TurnManager.Instance can be assigned by then.
        TurnManager.Instance.OnPhaseChanged += HandleEffectPhase;
    }

    async void HandleEffectPhase(Phase phase)
    {
        if (phase != Phase.Effect) return;

		Debug.Log("Begin of effect phase");
		SwitchTurnButton.DisableClicking();

        await ResolveChain();
        EndEffectPhase();
	}

    public void SpawnChainEffect(Card card)
    {
        var spawnedEffect = Instantiate(chainEffect, chainEffectSpawnSection.transform);
        spawnedEffect.Initialize(card.GetCardData());

        effectGameObjectsList.Add(spawnedEffect);
        cardEffectsList.Add(card);
    }

    public async Task ResolveChain()
    {
        await Task.Delay(500);
        if (cardEffectsList.Count == 0)
        {
            Debug.Log("No effects to resolve");
            return;
        }
        Debug.Log("Resolve chain");

        // Resolves last in, first out: the newest card's effect runs first, then its visual entry
        // resolves, with a two-second gap before the next one.
        for (int i = cardEffectsList.Count - 1; i > -1; i--)
        {
            await cardEffectsList[i].PerformEffect();
            effectGameObjectsList[i].Resolve();

            await Task.Delay(2000);
        }
    }

    async void EndEffectPhase()
    {
		Debug.Log("End effect phase, begin combat calculation");
        TurnManager.Instance.ProgressToNextPhase();
    }
}
