/*
 * Unity component that keeps one private serialized CardData field and exposes nothing else.
 */
using UnityEngine;

namespace Cards
{
    public class DataOfCard : MonoBehaviour
    {
        [SerializeField] private CardData cardData;
    }
}
