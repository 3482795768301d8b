using UnityEngine;

namespace Core
{
    public class AppMono : MonoBehaviour
    {
    }
}
