/*
 * Adds a Number item to the asset Create menu for NumberCardData assets.
 */
using Assets.Core;
using UnityEngine;

namespace JALDALIX
{
    [CreateAssetMenu(fileName = "_aNewNumberCardData",
        menuName = "ScriptableObjects/Card Data/Number")]
    public class NumberCardAsset : DataAsset<NumberCardData>
    {
    }
}
