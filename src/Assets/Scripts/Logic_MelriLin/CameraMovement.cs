/*
 * Tweens the attached camera between fixed local positions for player and opponent views, shakes
 * it, and exposes its X tilt statically through a transform cached in Start.
 */
using DG.Tweening;
using UnityEngine;

public class CameraMovement : MonoBehaviour
{
    [SerializeField] private float moveDuration;
    private static Transform cameraTransform;
    
    private void Start()
    {
        MoveToPlayerPerspective();
        // The static field lets CameraTiltX read the most recently started instance's tilt without
        // holding a reference.
        cameraTransform = transform;
    }

    public void ShakeScreen(float strength, float dur)
    {
        transform.DOShakePosition(dur, strength, 20, 90, false, true);
    }

    public static int CameraTiltX()
    {
        // Euler X lies in 0 to 360, so a -10 tilt reads back as 350.
        return (int) cameraTransform.localEulerAngles.x;
    }

    public void MoveToPlayerPerspective()
    {
        transform.DOLocalMove(new Vector3(0, -2.2f, 0), moveDuration).SetEase(Ease.OutExpo);
        transform.DOLocalRotate(new Vector3(-10, 0, 0), moveDuration).SetEase(Ease.OutExpo);
    }
    
    public void MoveToOpponentPerspective()
    {
        transform.DOLocalMove(new Vector3(0, -1.9f, 0), moveDuration).SetEase(Ease.OutExpo);
        transform.DOLocalRotate(new Vector3(-10, 0, 0), moveDuration).SetEase(Ease.OutExpo);
    }

    public void MoveToNeutralPerspective()
    {
        transform.localPosition = Vector3.forward * 3;
        transform.localEulerAngles = Vector3.zero;
    }
}
