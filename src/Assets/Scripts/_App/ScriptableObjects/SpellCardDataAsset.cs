/*
 * Adds a Spell item to the asset Create menu for SpellCardData assets.
 */
using Assets.Core;
using UnityEngine;

namespace JALDALIX
{
    [CreateAssetMenu(fileName = "_aNewSpellCardData",
        menuName = "ScriptableObjects/Card Data/Spell")]
    public class SpellCardDataAsset : DataAsset<SpellCardData>
    {
    }
}
