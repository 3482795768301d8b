/*
 * Adds a Hero item to the asset Create menu for HeroCardData assets.
 */
using Assets.Core;
using UnityEngine;

namespace JALDALIX
{
    [CreateAssetMenu(fileName = "_aNewHeroCardData",
        menuName = "ScriptableObjects/Card Data/Hero")]
    public class HeroCardDataAsset : DataAsset<HeroCardData>
    {
    }
}
