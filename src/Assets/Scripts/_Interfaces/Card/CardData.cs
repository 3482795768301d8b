/*
 * Base card definition whose serialized id and name are exposed only as read-only properties.
 */
using UnityEngine;

namespace JALDALIX
{
    public abstract class CardData : ICardData
    {
        [SerializeField] private string _id;
        [SerializeField] private string _name;

        public string Id => _id;
        public string Name => _name;
    }
}
