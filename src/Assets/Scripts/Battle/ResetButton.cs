/*
 * Cancels target selection: a click hides the skill popup and plays the selected card's
 * stop-choosing animation. Show and Hide switch visibility and input through the object's
 * CanvasGroup, which Awake must fetch before either is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResetButton : MonoBehaviour
{
    private Button button;

    private CanvasGroup canvasGroup;
    private void Awake()
    {
        button = GetComponent<Button>();
        button.onClick.AddListener(CancelChoosingTarget);
        canvasGroup = GetComponent<CanvasGroup>();
    }

    private void CancelChoosingTarget()
    {
        SkillPopupCanvas.Instance.Hide();
        SkillPopupCanvas.Instance.selectedCard.AnimateCardWhenStopChoosingTarget();
        
    }

    public void Show()
    {
        canvasGroup.alpha = 1;
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
    }
    
    public void Hide()
    {
        // Alpha 0 alone would leave the button clickable, so interactable and blocksRaycasts are
        // turned off too, which stops it from taking or absorbing clicks while hidden.
        canvasGroup.alpha = 0;
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts =false;
    }
    
    
}
