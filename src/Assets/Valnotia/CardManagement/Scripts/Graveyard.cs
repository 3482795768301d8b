/*
 * Marks a graveyard as the player's only when its GameObject name matches exactly.
 */
using UnityEngine;

public class Graveyard : MonoBehaviour
{
    public bool IsPlayer;

    public static Transform Transform;
    void Start()
    {
        if (name == "Graveyard (Player)")
        {
            IsPlayer = true;
        }else IsPlayer = false;
        
    }

}
