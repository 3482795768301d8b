/*
 * MonoBehaviour base whose virtual hooks subclasses may override: returning itself, and ignoring
 * stuns.
 */
using UnityEngine;

namespace Cards
{
    public class CardEffect : MonoBehaviour
    {
        public virtual CardEffect  GetCard()
        {
            return this;
        }

        public virtual void GetStunned()
        {
            
        }

    }
}
