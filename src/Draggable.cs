/*
 * Animates a card's UI element toward target values over time: the Set methods store a pending
 * target, and LateUpdate moves each one a step per frame until it is close enough, then snaps it
 * exactly and clears it. Each null nullable field (or null sprite, or null target object) means
 * that channel is idle. Position moves speed up with distance, measured against a fifth of the
 * card's width, while rotation, fades and tints use time elapsed since their Set call. Start must
 * run before any animation step, because it caches the rect, image and size those steps use.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Draggable : MonoBehaviour, IPointerEnterHandler // required interface when using the OnPointerEnter method.
{
    [SerializeField]
    private Image newImage;
    [SerializeField]
    private SharperCard sharperScript;
    [SerializeField]
    private TriggerCard triggerCardScript;

    /// <summary>
    /// Enlarged scale, 1.3 times the starting local scale, used by ShowSharpAnimation.
    /// </summary>
    private Vector3 scale;
    private Vector3 defaultScale;

    /// <summary>
    /// Base rate: units per second for position and scale, and a multiplier inside the rotation,
    /// fade and tint timings.
    /// </summary>
    private int speed = 450;
    private int pivotSpeed = 5;
    private int sizeSpeed = 4000;
    /// <summary>
    /// A null target means nothing is pending on that channel, and each Update method clears its
    /// own field when it arrives.
    /// </summary>
    private Vector3? newLocalPosition;
    private Vector3? newPosition;
    private Vector3? newLocalScale;
    private Vector3? newEulerAngles;
    private Vector2? newPivot;
    private Vector2? newSize;

    /// <summary>
    /// The card flies to this object's local point, then becomes its child.
    /// </summary>
    private GameObject targetObject;
    private Vector3 localPositionForTargetObject;

    private float startTimeAngle;
    private float angle;
    private float startTimeRotate;

    public bool Blocking;
    /// <summary>
    /// While true, the spin in UpdateRotateFromDeck runs and UpdateNewEulerAngles is held back.
    /// </summary>
    private bool blockingRotate;

    private float size;
    private RectTransform rect;
    private Image image;
    private Sprite newSprite;
    private float startNewSprite;

    private float startNormalOrBadCard;
    private Color? newColor;

    /// <summary>
    /// Lower bound for the distance-based speed multiplier, so short moves still run at 75% of
    /// speed.
    /// </summary>
    private float minCoeff = 0.75f;

    /// <summary>
    /// Public mirrors of internal state, refreshed every Update for inspection.
    /// </summary>
    public bool showIsMoving;
    public bool showNullLocalScale;
    public bool showNullEulerAngles;
    public bool showNullNewPivot;
    public Vector3 currentEuAngles;
    public Vector3 newEuAngles;
    public float quaternionAngle;

    private Color alphaCol = new Color(1, 1, 1, 0);
    private float alphaLimit = 0.01f;

    private Color badCard = new Color(0.35f, 0.35f, 0.35f, 1);

    /// <summary>
    /// Only copies state into the public mirrors, and reads the angle only while a rotation target
    /// is pending.
    /// </summary>
    void Update()
    {
        showIsMoving = IsMoving();
        showNullLocalScale = newLocalScale.HasValue;
        showNullEulerAngles = newEulerAngles.HasValue;
        showNullNewPivot = newPivot.HasValue;
        if (showNullEulerAngles) {
            currentEuAngles = transform.eulerAngles;
            newEuAngles = newEulerAngles.Value;

            quaternionAngle = Quaternion.Angle(Quaternion.Euler(transform.eulerAngles), Quaternion.Euler(newEulerAngles.Value));
        }
    }

    /// <summary>
    /// size is a fifth of the rect width: a width of 200 gives 40, so a move of 120 units runs at
    /// three times speed.
    /// </summary>
    void Start() {
        defaultScale = gameObject.transform.localScale;
        scale = defaultScale * 1.3f;

        rect = transform as RectTransform;
        size = rect.sizeDelta.x / 5;

        image = GetComponent<Image>();
    }

    void OnEnable() {
        sharperScript.Disable();
    }

    public void EnableCollider(bool value) {
        triggerCardScript.EnableCollider(value);
    }


    /// <summary>
    /// Runs after every Update. The deck spin goes first, so when it clears blockingRotate,
    /// UpdateNewEulerAngles can finish the rotation in the same frame.
    /// </summary>
    void LateUpdate()
    {
        UpdateRotateFromDeck();
        UpdateNewLocalPosition();
        UpdateNewPosition();
        UpdateNewEulerAngles();
        UpdateNewLocalScale();
        UpdateNewPivot();
        UpdateNewSize();
        UpdateToTargetObject();
        UpdateNewSprite();
        UpdateNewColor();
    }

    public bool IsActiveSharpAnimation() {
        return sharperScript.IsActive();
    }

    /// <summary>
    /// Enlarges the card, straightens it to zero rotation and starts the sharper effect.
    /// </summary>
    public void ShowSharpAnimation() {
        SetNewLocalScale(scale);
        SetNewEulerAngles(Vector3.zero);
        sharperScript.Enable();
    }

    public void SetActionEndSharperAnimation(System.Action action) {
        sharperScript.SetEndAnimAction(action);
    }

    /// <summary>
    /// Step length is deltaTime * speed * max(distance/size, 0.75). With size 40 and deltaTime
    /// 0.02, a distance of 120 gives 0.02*450*3 = 27 units per frame, and a distance of 10 gives
    /// 0.02*450*0.75 = 6.75.
    /// </summary>
    private void UpdateNewLocalPosition()
    {
        if (newLocalPosition != null) {
            float distance = Vector3.Distance(gameObject.transform.localPosition, newLocalPosition.Value);

            if (distance > 0.1f) {
                float coeff = distance / size;
                coeff = coeff < minCoeff ? minCoeff : coeff;
                float s = Time.deltaTime * speed * coeff;
                gameObject.transform.localPosition = Vector3.MoveTowards(gameObject.transform.localPosition, newLocalPosition.Value, s);
            } else {
                gameObject.transform.localPosition = newLocalPosition.Value;
                newLocalPosition = null;
            }
        }
    }

    /// <summary>
    /// Same scheme as UpdateNewLocalPosition, applied to the world position.
    /// </summary>
    private void UpdateNewPosition() {
        if (newPosition != null) {
            float distance = Vector3.Distance(gameObject.transform.position, newPosition.Value);

            if (distance > 0.1f) {
                float coeff = distance / size;
                coeff = coeff < minCoeff ? minCoeff : coeff;
                float s = Time.deltaTime * speed * coeff;
                gameObject.transform.position = Vector3.MoveTowards(gameObject.transform.position, newPosition.Value, s);
            } else {
                gameObject.transform.position = newPosition.Value;
                newPosition = null;
            }
        }
    }

    /// <summary>
    /// The interpolation factor is elapsed * speed / angle, so a 90-degree turn gets c = 1 after
    /// 0.2 s. Because each frame lerps from the current rotation, the turn also eases in before c
    /// reaches 1.
    /// </summary>
    private void UpdateNewEulerAngles()
    {
        if (newEulerAngles != null && !blockingRotate) {
            float distance = Quaternion.Angle(Quaternion.Euler(transform.eulerAngles), Quaternion.Euler(newEulerAngles.Value));

            if (distance > 0.1f) {
                float a = (Time.time - startTimeAngle) * speed;
                float c = a / angle;
                transform.rotation = Quaternion.Lerp(Quaternion.Euler(transform.eulerAngles), Quaternion.Euler(newEulerAngles.Value), c);
            } else {
                transform.eulerAngles = newEulerAngles.Value;
                newEulerAngles = null;
            }
        }
    }

    /// <summary>
    /// Spins toward a z angle of 360.1, which Quaternion.Euler treats as 0.1 degrees. Once within
    /// 45 degrees of it and a rotation target is pending, it aims at that target instead. The
    /// factor elapsed*450/2/180 reaches 1 after 0.8 s.
    /// </summary>
    private void UpdateRotateFromDeck() {
        if (blockingRotate) {
            Vector3 result = new Vector3(0, 0, 360.1f);
            float resultDist = Quaternion.Angle(Quaternion.Euler(transform.eulerAngles), Quaternion.Euler(result));

            Vector3 vectorNew = Vector3.zero;
            if (newEulerAngles != null && resultDist < 45) {
                result = newEulerAngles.Value;
                resultDist = Quaternion.Angle(Quaternion.Euler(transform.eulerAngles), Quaternion.Euler(newEulerAngles.Value));
                vectorNew = newEulerAngles.Value;
            }

            if (resultDist > 1) {
                float a = ((Time.time - startTimeRotate) * speed)/2;
                float c = a / 180;
                transform.rotation = Quaternion.Lerp(Quaternion.Euler(transform.eulerAngles), Quaternion.Euler(result), c);
            } else {
                // vectorNew stays zero unless the spin was redirected. newEulerAngles is left set,
                // so UpdateNewEulerAngles takes over.
                transform.eulerAngles = vectorNew;
                blockingRotate = false;
            }
        }
    }

    /// <summary>
    /// Crossfade: image fades out while the overlay newImage fades in. alf = elapsed*450*5/255,
    /// about 8.8 per second, and Color.Lerp clamps it, so the fade completes in about 0.11 s. Only
    /// then does the sprite move onto image and the overlay hide.
    /// </summary>
    private void UpdateNewSprite() {
        if (newSprite != null) {
            var fade = (Time.time - startNewSprite) * speed * 5;
            var alf = fade / 255;
            image.color = Color.Lerp(Color.white, alphaCol, alf);
            newImage.color = Color.Lerp(alphaCol, Color.white, alf);

            if (image.color.a <= alphaLimit) {
                if (1 - newImage.color.a <= alphaLimit) {
                    image.sprite = newSprite;
                    image.color = Color.white;
                    newImage.color = alphaCol;
                    newImage.sprite = null;
                    newSprite = null;
                }
            }
        }
    }

    /// <summary>
    /// alf grows at 450/255, about 1.76 per second, lerping from the current color each frame. Only
    /// RGB is compared, and it snaps once within 0.001.
    /// </summary>
    private void UpdateNewColor() {
        if (newColor != null) {
            var fade = (Time.time - startNormalOrBadCard) * speed;
            var alf = fade / 255;

            Vector3 col1 = new Vector3(image.color.r, image.color.g, image.color.b);
            Vector3 col2 = new Vector3(newColor.Value.r, newColor.Value.g, newColor.Value.b);
            var dis = Vector3.Distance(col1, col2);

            if (dis > 0.001f) {
                image.color = Color.Lerp(image.color, newColor.Value, alf);
            } else {
                image.color = newColor.Value;
                newColor = null;
            }
        }
    }

    /// <summary>
    /// Constant rate of speed units per second, with no distance multiplier.
    /// </summary>
    private void UpdateNewLocalScale() {
        if (newLocalScale != null) {
            float distance = Vector3.Distance(transform.localScale, newLocalScale.Value);

            if (distance > 0.1f) {
                float s = Time.deltaTime * speed;
                transform.localScale = Vector3.MoveTowards(transform.localScale, newLocalScale.Value, s);
            } else {
                transform.localScale = newLocalScale.Value;
                newLocalScale = null;
            }
        }
    }

    /// <summary>
    /// Pivot moves at 5 per second, so a change from 0 to 1 takes 0.2 s.
    /// </summary>
    private void UpdateNewPivot() {
        if (newPivot != null) {
            float distance = Vector2.Distance(rect.pivot, newPivot.Value);

            if (distance > 0.1f) {
                float s = Time.deltaTime * pivotSpeed;
                rect.pivot = Vector2.MoveTowards(rect.pivot, newPivot.Value, s);
            } else {
                rect.pivot = newPivot.Value;
                newPivot = null;
            }
        }
    }

    /// <summary>
    /// The trigger's BoxCollider size is updated with every step, so hit detection matches the
    /// visible card.
    /// </summary>
    private void UpdateNewSize() {
        if (newSize.HasValue) {
            float distance = Vector2.Distance(rect.sizeDelta, newSize.Value);

            if (distance > 0.1f) {
                float s = Time.deltaTime * sizeSpeed;
                var currentV = Vector2.MoveTowards(rect.sizeDelta, newSize.Value, s);
                rect.sizeDelta = currentV;
                triggerCardScript.BoxCollider.size = currentV;
            } else {
                rect.sizeDelta = newSize.Value;
                triggerCardScript.BoxCollider.size = newSize.Value;
                newSize = null;
            }
        }
    }

    /// <summary>
    /// The goal is recomputed each frame from the target's current transform and converted into the
    /// current parent's space, so a moving target is followed. The card needs a parent here.
    /// </summary>
    void UpdateToTargetObject() {
        if (targetObject != null) {
            var currentP = targetObject.transform.TransformPoint(localPositionForTargetObject);
            Vector3 pos = transform.parent.InverseTransformPoint(currentP);
            float distance = Vector3.Distance(transform.localPosition, pos);
            if (distance > 0.1f) {
                float coeff = distance / size;
                coeff = coeff < minCoeff ? minCoeff : coeff;
                float s = Time.deltaTime * speed * coeff;
                transform.localPosition = Vector3.MoveTowards(transform.localPosition, pos, s);
            } else {
                // After SetParent the card is the last child. Index childCount-3 leaves two
                // existing siblings after it.
                transform.SetParent(targetObject.transform);
                transform.SetSiblingIndex(targetObject.transform.childCount - 3);

                transform.localPosition = localPositionForTargetObject;
                localPositionForTargetObject = Vector3.zero;
                targetObject = null;
            }
        }
    }

    /// <summary>
    /// Only acts when MyCards.Instance.CanMove is false. It focuses the card only if CardManager
    /// finds it by instance id, it is in my hand, and it is not active.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData) // called as part of the IPointerEnterHandler interface.
    {
        if (!MyCards.Instance.CanMove) {
            Card newCard = CardManager.getInstance().getInstantinatedCard(gameObject.GetInstanceID());
            if (newCard != null) {
                if (CardsController.Instance.IsMyHandContainsCard(newCard) && !newCard.active) {
                    MyCards.Instance.SetFocusedCard(newCard);
                }
            }
        }
    }

    /// <summary>
    /// Clears the other position drivers first, so only one of them writes the position.
    /// </summary>
    public void SetNewLocalPosition(Vector3 newLocalPosition) {
        StopMoving();
        this.newLocalPosition = newLocalPosition;
    }

    public void SetNewPosition(Vector3 newPosition) {
        StopMoving();
        this.newPosition = newPosition;
    }

    /// <summary>
    /// Records the start time and total angle, which set the rate in UpdateNewEulerAngles. Position
    /// targets are left untouched.
    /// </summary>
    public void SetNewEulerAngles(Vector3 newEulerAngles) {
        startTimeAngle = Time.time;
        angle = Quaternion.Angle(Quaternion.Euler(transform.eulerAngles), Quaternion.Euler(newEulerAngles));
        this.newEulerAngles = newEulerAngles;
    }

    public void SetNewLocalScale(Vector3 newLocalScale) {
        this.newLocalScale = newLocalScale;
    }

    public void SetNewPivot(Vector2 newPivot)
    {
        this.newPivot = newPivot;
    }

    public void SetNewSize(Vector2 newSize)
    {
        this.newSize = newSize;
    }

    /// <summary>
    /// Moves the card under the moving-cards container first, so the path is computed in that
    /// container's space.
    /// </summary>
    public void SetNewTargetObject(GameObject targetObject, Vector3 localPositionForTargetObject)
    {
        StopMoving();
        transform.SetParent(MovingCardsContainer.Instance.MovementCards);
        this.targetObject = targetObject;
        this.localPositionForTargetObject = localPositionForTargetObject;
    }

    public void StopMoving() {
        newLocalPosition = null;
        newPosition = null;
        targetObject = null;
    }

    /// <summary>
    /// Clears position, rotation, scale, pivot, target and spin state, but leaves pending size,
    /// sprite and color targets as they are. Then it resets the trigger card and deactivates its
    /// object.
    /// </summary>
    public void Default() {
        newLocalPosition = null;
        newPosition = null;
        newLocalScale = null;
        newEulerAngles = null;
        newPivot = null;
        targetObject = null;
        localPositionForTargetObject = Vector3.zero;
        startTimeAngle = 0;
        angle = 0;
        blockingRotate = false;

        triggerCardScript.ResetPosition();
        triggerCardScript.EnableCollider(true);

        SetTrigger(false);
    }

    public bool IsMoving() {
        return (newLocalPosition != null || newPosition != null || targetObject != null);
    }

    /// <summary>
    /// True while a move, scale, rotation or pivot target is pending. Size, sprite, tint and the
    /// deck spin are not counted.
    /// </summary>
    public bool IsChanges() {
        return (IsMoving() || newLocalScale != null || newEulerAngles != null || newPivot != null);
    }

    /// <summary>
    /// Starts the deck spin, timed from now.
    /// </summary>
    public void RotateAnimation() {
        startTimeRotate = Time.time;
        blockingRotate = true;
    }

    /// <summary>
    /// The overlay shows the new sprite at once, still transparent, and the crossfade timer starts.
    /// </summary>
    public void SetNewSprite(Sprite newSprite)
    {
        startNewSprite = Time.time;

        newImage.sprite = newSprite;
        this.newSprite = newSprite;
    }

    public void SetSprite(Sprite sprite) {
        if (sprite != null) {
            image.sprite = sprite;
        }
    }

    /// <summary>
    /// Stops the crossfade where it is, without restoring either image's alpha.
    /// </summary>
    public void ResetNewSprite()
    {
        newSprite = null;
    }

    public void SetNormalCard()
    {
        newColor = Color.white;
        startNormalOrBadCard = Time.time;
    }

    /// <summary>
    /// Tints toward a dark gray, timed from now. SetNormalCard fades back to white.
    /// </summary>
    public void SetBadCard()
    {
        newColor = badCard;
        startNormalOrBadCard = Time.time;
    }

    public Vector3 GetBoxColliderPosition() {
        return triggerCardScript.BoxCollider.transform.position;
    }

    /// <summary>
    /// Turns the whole trigger card object on or off, not just its collider.
    /// </summary>
    public void SetTrigger(bool trigger) {
        triggerCardScript.gameObject.SetActive(trigger);
    }
}
