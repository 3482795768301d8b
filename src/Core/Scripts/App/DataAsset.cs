/*
 * A ScriptableObject that stores one serialized private value of type T.
 */
using UnityEngine;

namespace Assets.Core
{
    public class DataAsset<T> : ScriptableObject
    {
        [SerializeField] private T data;
    }
}
