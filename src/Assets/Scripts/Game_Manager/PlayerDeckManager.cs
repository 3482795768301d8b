/*
 * A singleton that persists across scenes and holds the hero cards picked for the deck. Once at
 * least five are chosen, SendHeroDataToServer sends their card names to the server in a new
 * PlayerHeroCardData.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public class PlayerDeckManager : MonoBehaviour
{
    [SerializeField] public PlayerHeroCardData playerHeroCardData;
    [SerializeField] public List<CardScriptableObjects> cardScriptableObjectsList;

    public static PlayerDeckManager Instance { get; private set; }
    
    private void Awake()
    {
        DontDestroyOnLoad(this);
        // Instance points at whichever manager ran Awake most recently.
        Instance = this;
    }

    public bool DoneSelectingFull()
    {
        if (cardScriptableObjectsList.Count < 5) return false;
        return true;
    }

    public async Task SendHeroDataToServer()
    {
        // The payload is rebuilt on every call, so earlier sends leave no names behind.
        playerHeroCardData = new PlayerHeroCardData();
        playerHeroCardData.heroCardDataList = new List<string>();
        
        foreach (CardScriptableObjects cardScriptableObjects in cardScriptableObjectsList)
        {
            playerHeroCardData.heroCardDataList.Add(cardScriptableObjects.cardData.name);
        }
        await NakamaServer.Instance.ServerRPC_SendHeroData(playerHeroCardData);
    }
}

/// <summary>
/// Serializable payload carrying only card names, one per selected card.
/// </summary>
[System.Serializable]
public class PlayerHeroCardData
{
    public List<string> heroCardDataList;
}
