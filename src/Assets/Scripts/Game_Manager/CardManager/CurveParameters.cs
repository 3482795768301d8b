/*
 * A ScriptableObject asset holding the curves and influence weights used for card placement in the
 * hand.
 */
using UnityEngine;
[CreateAssetMenu(fileName = "CurveParameters", menuName = "Hand Curve Parameters")]

public class CurveParameters : ScriptableObject
{
    public AnimationCurve positioning;
    public AnimationCurve rotation;
    public float positioningInfluence = 0.1f;
    public float rotationInfluence = 10;
}
