/*
 * Each frame, lays the listed objects out along a curve centred on this transform, with even
 * horizontal spacing across curveWidth and height from positionCurve times curveHeight.
 */
using System.Collections.Generic;
using UnityEngine;

public class HandTest : MonoBehaviour
{
    [SerializeField]
    private AnimationCurve positionCurve;
    [SerializeField]
    private float curveWidth = 10f;
    [SerializeField]
    private float curveHeight = 2f;
    
    [SerializeField]
    List<GameObject> cards = new List<GameObject>();
    
    void Update()
    {
        PositionCardsAlongCurve();   
    }
    
    public void PositionCardsAlongCurve()
    {
        if (cards.Count == 0) return;

        for (int i = 0; i < cards.Count; i++)
        {
            // Three cards give 0, 0.5 and 1, so with width 10 their x offsets are −5, 0 and +5; a
            // lone card uses 0.5 and sits at the centre.
            float normalizedPosition = cards.Count > 1 ? (float)i / (float)(cards.Count - 1) : 0.5f;

            float curveValue = positionCurve.Evaluate(normalizedPosition);

            Vector3 newPosition = transform.position;
            newPosition.x = transform.position.x + (normalizedPosition * curveWidth) - (curveWidth / 2f);
            newPosition.y = transform.position.y + (curveValue * curveHeight);

            cards[i].transform.position = newPosition;
        }

    }
}
