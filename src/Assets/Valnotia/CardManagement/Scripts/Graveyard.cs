using UnityEngine;

public class Graveyard : MonoBehaviour
{
    public static bool IsPlayer;

    public static Transform Transform;
    void Start()
    {
        if (name == "Graveyard (Player)")
        {
            IsPlayer = true;
        }else IsPlayer = false;
        
    }

}
