/*
 * Shakes this object's position for 0.15 seconds whenever PlaySceneManager raises OnShake.
 */
using DG.Tweening;
using UnityEngine;

public class Shakeable : MonoBehaviour
{
    private void Start()
    {
        PlaySceneManager.Instance.OnShake += Shake;
    }

    private void Shake(object sender, System.EventArgs e)
    {
        transform.DOShakePosition(0.15f, 10f, 20, 90f, false, true, ShakeRandomnessMode.Full);
    }
}
