/*
 * Blends the Image between black and red every frame, using Time.deltaTime as the blend factor.
 * The blend starts from black on the local player's turn and from red otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class TurnIndicator : MonoBehaviour
{
    private Image image;
    
    [SerializeField] private Color32 red;
    [SerializeField] private Color32 black;

    private void Awake()
    {
        image = GetComponent<Image>();
    }

    private void Update()
    {
        if (TurnManager.Instance.IsMyTurn())
        {
            image.color = Color.Lerp(black, red, Time.deltaTime);
        }
        else
        {
            image.color = Color.Lerp(red, black, Time.deltaTime);
        }
        
    }
}
