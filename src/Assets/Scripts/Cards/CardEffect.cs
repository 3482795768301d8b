using UnityEngine;

namespace Cards
{
    public class CardEffect : MonoBehaviour
    {
        public virtual CardEffect  GetCard()
        {
            return new CardEffect();
        }

        public virtual void GetStunned()
        {
            
        }

    }
}
