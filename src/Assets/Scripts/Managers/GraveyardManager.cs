/*
 * Moves a card to its owner's graveyard by reparenting its slot's parent transform under the
 * player or opponent Graveyard. It then zeroes both local positions so the card sits at the
 * graveyard's origin.
 */
using UnityEngine;

public class GraveyardManager : MonoBehaviour
{
    public static GraveyardManager Instance { get; private set; }

    public Graveyard playerGraveyard;
    public Graveyard opponentGraveyard;
    
    private void Awake()
    {
        Instance = this;
    }

    public void SendToGraveyard(Card card)
    {
        // Ownership comes from cardData.isPlayer; false sends the card to the opponent's
        // graveyard.
        if (card.cardData.isPlayer)
        {
            card.slot.transform.parent.SetParent(playerGraveyard.transform);
            card.slot.transform.parent.localPosition = Vector3.zero;
            card.slot.transform.localPosition = Vector3.zero;
        }
        else
        {
            card.slot.transform.parent.SetParent(opponentGraveyard.transform);
            card.slot.transform.parent.localPosition = Vector3.zero;
            card.slot.transform.localPosition = Vector3.zero;
        }
    }
}
