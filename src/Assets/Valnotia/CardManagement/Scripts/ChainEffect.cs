/*
 * Drives one colored entry in the visible chain of card effects. Initialize stores the effect's
 * card data, colors the image blue for the player or red otherwise, and names the entry by its
 * position among its siblings. Resolve plays a short scale-and-punch tween and destroys the entry
 * after half a second. Clicking an entry shows the matching card in the detail view.
 */
using System.Threading.Tasks;
using Cards;
using DG.Tweening;
using Nakama.TinyJson;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

//this script for what the image in list of chain get effect
public class ChainEffect : MonoBehaviour, IPointerClickHandler
{
    private RectTransform rectTransform;
    private Canvas canvas;
    private Image image;
    private CardData cardData;

    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        canvas = GetComponent<Canvas>();
        image = GetComponent<Image>();
    }

    public void Initialize(CardData cardData)
    {
        this.cardData = cardData;
        SetColor(cardData.isPlayer);
        // Numbering starts at one: an entry at sibling index 2 is named "Effect_# 3".
        name = string.Format("Effect_# {0}", transform.GetSiblingIndex() + 1);
        Debug.Log("Connected effect card for this card is " + cardData.name);
    }

    private void SetColor(bool isPlayer)
    {
        if (isPlayer)
        {
            image.color = new Color32(0, 132, 255, 255);
        }
        else
            image.color = new Color32(253, 74, 63, 255);
    }

    private void Update()
    {
    }

    public async void Resolve()
    {
        transform.DOScale(1.15f, 0.15f).SetEase(Ease.OutBack);
        transform.DOPunchRotation(Vector3.forward * 5, 0.15f, 10).SetEase(Ease.OutBack);
        // Resolve is async void, so callers cannot await it; the entry is destroyed 500 ms after
        // the call, after both 0.15 s tweens have finished.
        await Task.Delay(500);
        Destroy(gameObject);
    }


    public void OnPointerClick(PointerEventData eventData)
    {
        // The entry list and the card effects list are read at the same index, so both must keep
        // the same order and length.
        int index = PlaySceneManager.Instance.chainManager.effectGameObjectsList.FindIndex(t => t == this);
        Card cardDetail = PlaySceneManager.Instance.chainManager.cardEffectsList[index];
        CardDetail.Instance.Show(cardDetail);
    }
}
