/*
 * Test card that follows the pointer while it is dragged and tilts with its motion. Drag callbacks
 * store the pointer's world position through the "Card_Camera" camera and toggle isDragging.
 * Update then eases the card toward that position and leans it by the lag. Press and release scale
 * the card, and the Test button fakes a drag toward (8, 7).
 */
using DG.Tweening;
using EditorAttributes;
using UnityEngine;
using UnityEngine.EventSystems;

public class TestGameObject : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerUpHandler,
    IPointerDownHandler
{
    public Vector3 position;
    public bool isDragging;
    public Camera camera;

    public float followSpeed;
    public float followRotationSpeed;

    private Vector3 movementDelta;
    private Vector3 rotationDelta;

    [ButtonField("Test")] [SerializeField] private Void test;

    private void Start()
    {
        camera = GameObject.Find("Card_Camera").GetComponent<Camera>();
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        isDragging = true;
    }

    public void OnDrag(PointerEventData eventData)
    {
        position = camera.ScreenToWorldPoint(Input.mousePosition);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        isDragging = false;
    }

    private void Update()
    {
        FollowRotation();
        FollowPosition();
    }

    private void FollowPosition()
    {
        if (!isDragging)
            return;

        // Only x and y chase the target, and z is kept so the card stays at its depth. Each frame
        // closes about Time.deltaTime * followSpeed of the gap, e.g. a sixth at 60 fps with a
        // speed of 10.
        transform.position =
            Vector3.Lerp(new Vector3(transform.position.x, transform.position.y, transform.position.z),
                new Vector3(position.x, position.y, transform.position.z),
                Time.deltaTime * followSpeed);
    }

    private void FollowRotation()
    {
        // The card's offset from the target is eased into movementDelta and sets the tilt.
        // rotationDelta lies between that delta and 25 times it, and its x, clamped to ±60
        // degrees, becomes the z angle. When the card is not being dragged, the tilt returns to
        // zero.
        Vector3 positionDifference = transform.position - position;

        movementDelta = Vector3.Lerp(movementDelta, positionDifference, followRotationSpeed * Time.deltaTime);

        if (isDragging)
        {
            Vector3 movement = movementDelta * 25;
            rotationDelta = Vector3.Lerp(movementDelta, movement, 15 * Time.deltaTime);

            transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y,
                Mathf.Clamp(rotationDelta.x, -60, 60));
        }
        else
        {
            transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, 0);
        }
    }

    private void Test()
    {
        position = new Vector2(8, 7);
        isDragging = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        transform.DOScale(1.5f, 0.15f).SetEase(Ease.OutBack);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        transform.DOScale(1.65f, 0.15f).SetEase(Ease.OutBack);
        transform.GetChild(0).DOPunchRotation(Vector3.forward * 5f, .15f, 20, 1);
    }
}
