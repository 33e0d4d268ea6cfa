/*
 * Base MonoBehaviour for game objects with named anchor children, a collision radius that follows
 * the scale, a sorting offset and a staged kill sequence. Awake registers the instance with
 * EntityManager, caches its own transform and finds or creates the Head, Center, Bottom, Body and
 * Temp children, so every position getter that falls back to the root transform depends on Awake
 * having run. Scale and Radius share one stored radius value, which CreateShadow and IsCollision
 * read. Kill runs the virtual before, killing and after hooks in order, and OnDisable kills any
 * FXData still under Temp.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 유닛, 아이템, 스킬 오브젝트의 기본이 되는 클래스.
/// </summary>
public abstract class Entity : MonoBehaviour
{
    #region Type
    public enum EntityType
    {
        None = 0,
        Unit = 1,
        GameItem = 10,
        SkillObject = 11,
    }

    public enum ColliderType
    {
        None = 0,
        Circle,
        Rect,
    }

    /// <summary>
    /// Shape data read only by the circle-and-rect branch of IsCollision, which casts
    /// entityCollider to EntityColliderCircle or EntityColliderBox; that branch takes the circle's
    /// size from Radius and does not read offset.
    /// </summary>
    public class EntityCollider
    {
        public Vector2 offset { get; set; }
    }

    public class EntityColliderCircle : EntityCollider
    {
        public float radius { get; set; }
    }

    public class EntityColliderBox : EntityCollider
    {
        /// <summary>
        /// IsCollision checks the rotated offset against plus and minus size on each axis, so size
        /// acts as the half-width and half-height around the box center; angle is in degrees about
        /// the z axis.
        /// </summary>
        public Vector2 size { get; set; }
        public float angle { get; set; }
    }
    #endregion

    #region Field
    public Entity.EntityType entityType;
    public Entity.ColliderType colliderType;

    /// <summary>
    /// Incremented in Awake and decremented in OnDestroy, so it counts instances between those two
    /// callbacks across all subclasses.
    /// </summary>
    private static int entityCount = 0;

    private Transform _myTransform;

    [SerializeField]
    private GameObject _head;
    [SerializeField]
    private Transform _headTransform;
    [SerializeField]
    private GameObject _center;
    [SerializeField]
    private Transform _centerTransform;
    /// <summary>
    /// Written by the CenterPosition setter just before each move, so it holds the center from
    /// before the latest assignment.
    /// </summary>
    private Vector3 preCenterPosition;
    [SerializeField]
    private GameObject _bottom;
    [SerializeField]
    private Transform _bottomTransform;
    private GameObject _body;
    private Transform _bodyTransform;
    [SerializeField]
    private GameObject _temp;
    private Transform _tempTransform;
    private GameObject _shadow;

    public int entityId = -1;

    [SerializeField]
    protected GameMeterData radiusData;

    [SerializeField]
    private float scale = 1.0f;

    /// <summary>
    /// Must hold a subclass that matches colliderType whenever IsCollision pairs a circle with a
    /// rect, or the casts there fail.
    /// </summary>
    public Entity.EntityCollider entityCollider;

    private bool enableSorting;
    private SortingLayerSpriteRendererExtension _sortingLayerEX;
    [SerializeField]
    private int _sortingOrder;
    #endregion

    #region Property
    [Beebyte.Obfuscator.SkipRenameAttribute]
    public GameObject Head
    {
        get { return _head; }
        set
        {
            if (value != null)
            {
                _head = value;
                _headTransform = _head.transform;
            }
            else
            {
                _head = null;
                _headTransform = null;
            }
        }
    }

    public Transform HeadTransform
    {
        get { return _headTransform; }
    }

    public Vector3 HeadPosition
    {
        get
        {
            // Falls back to the root position when no Head exists; the setter has no such fallback
            // and needs Head assigned.
            if (_headTransform != null) return _headTransform.position;
            return _myTransform.position;
        }
        set
        {
            _headTransform.position = value;
        }
    }

    public Vector3 DefaultCenterPosition
    {
        get; set;
    }

    [Beebyte.Obfuscator.SkipRenameAttribute]
    public GameObject Center
    {
        get { return _center; }
        set
        {
            if (value != null)
            {
                _center = value;
                _centerTransform = _center.transform;
            }
            else
            {
                _center = null;
                _centerTransform = null;
            }
        }
    }

    public Transform CenterTransform
    {
        get { return _centerTransform; }
    }

    [Beebyte.Obfuscator.SkipRenameAttribute]
    public Vector3 CenterPosition
    {
        get
        {
            // Without a Center the root position stands in, and the setter below moves the root
            // directly.
            if (_centerTransform != null) return _center.transform.position;
            return _myTransform.position;
        }
        set
        {
            if (_centerTransform != null)
            {
                PreCenterPosition = _centerTransform.position;      // 충돌처리에서 이동전 위치를 idle처리 하기위해 구한다
                // Moves the root so the Center child lands on value. Example: Center at local
                // (0,1,0), Scale 2 and a target of (5,5,0) put the root at (5,3,0).
                _myTransform.position = value - (_centerTransform.localPosition * Scale);      // 원래 Unit의 중심(Body)으로 세팅하기 위해
            }
            else
            {
                PreCenterPosition = _myTransform.position;
                _myTransform.position = value;
            }
        }
    }

    [Beebyte.Obfuscator.SkipRenameAttribute]
    public Vector3 PreCenterPosition
    {
        get { return preCenterPosition; }
        set { preCenterPosition = value; }
    }

    [Beebyte.Obfuscator.SkipRenameAttribute]
    public GameObject Bottom
    {
        get { return _bottom; }
        set
        {
            if (value != null)
            {
                _bottom = value;
                _bottomTransform = _bottom.transform;
            }
            else
            {
                _bottom = null;
                _bottomTransform = null;
            }
        }
    }

    public Transform BottomTransform
    {
        get { return _bottomTransform; }
    }

    [Beebyte.Obfuscator.SkipRenameAttribute]
    public Vector3 BottomPosition
    {
        get
        {
            if (_bottomTransform != null) return _bottomTransform.position;
            return _myTransform.position;
        }
        // Needs Bottom assigned, since only the getter falls back to the root.
        set { _bottomTransform.position = value; }
    }

    [Beebyte.Obfuscator.SkipRenameAttribute]
    public GameObject Body
    {
        get { return _body; }
        // Private, but Awake assigns it by reflection; it must be set before Temp, which is
        // created under BodyTransform.
        private set
        {
            _body = value;
            if (_body != null)
            {
                _bodyTransform = _body.transform;
            }
        }
    }

    public Transform BodyTransform
    {
        get { return _bodyTransform; }
    }

    [Beebyte.Obfuscator.SkipRenameAttribute]
    public GameObject Temp
    {
        get { return _temp; }
        set
        {
            if (value != null)
            {
                _temp = value;
                _tempTransform = _temp.transform;
            }
            else
            {
                _temp = null;
                _tempTransform = null;
            }
        }
    }

    public Transform TempTransform
    {
        get { return _tempTransform; }
    }

    public GameObject Shadow
    {
        get { return _shadow; }
    }

    public float Radius
    {
        get
        {
            // Returns the stored value, which already includes the scale applied by the setter or
            // by Scale.
            return radiusData.MeterGame;
        }
        set
        {
            // Stores the radius premultiplied by the current scale. Example: scale 2 and a value
            // of 1 store 2.
            radiusData.MeterGame = value * scale;
        }
    }

    public float Scale
    {
        get { return scale; }
        set
        {
            float prevScale = this.scale;
            // A value near zero is replaced by 1, which keeps the divisor of the next rescale
            // non-zero.
            if (Mathf.Approximately(value, 0))
            {
                this.scale = 1f;
            }
            else
            {
                this.scale = value;
            }

            // Rescales the stored radius from the previous scale to the new one. For example, a
            // radius of 1 set to scale 2 twice becomes 2.
            radiusData.MeterGame = radiusData.MeterGame / prevScale * this.scale;
            // Only x and y follow the scale; z stays 1.
            _myTransform.localScale = new Vector3(this.scale, this.scale, 1);
        }
    }

    public bool EnableSorting
    {
        get
        {
            return enableSorting;
        }
        set
        {
            enableSorting = value;
        }
    }

    public SortingLayerSpriteRendererExtension SortingLayerEX
    {
        get
        {
            // Looks up the extension once, on this object first and then among its children, and
            // reuses it afterwards; it stays null if neither has one.
            if (_sortingLayerEX == null)
            {
                _sortingLayerEX = GetComponent<SortingLayerSpriteRendererExtension>();
                if (_sortingLayerEX == null)
                {
                    _sortingLayerEX = GetComponentInChildren<SortingLayerSpriteRendererExtension>();
                }
            }
            return _sortingLayerEX;
        }
    }

    public int SortingOrder
    {
        get
        {
            return _sortingOrder;
        }
        set
        {
            // The value is stored only when it differs and an extension exists; otherwise the call
            // changes nothing. Example: order 3 sets an offset of 3000.
            if (_sortingOrder != value && SortingLayerEX != null)
            {
                _sortingOrder = value;
                SortingLayerEX.SetOffset(_sortingOrder * 1000);
            }
        }
    }
    #endregion

    #region Monobehaviour
    protected virtual void OnEnable()
    {

    }

    protected virtual void Awake()
    {
        // Every Entity registers here and unregisters in OnDestroy, so overrides must call the
        // base Awake.
        entityCount++;

        EntityManager.AddEntity(this);

        // Cached before the children are created because the position getters and this method's
        // parent argument read it.
        _myTransform = transform;

        // Each name is looked up as a public property of Entity, so every name listed must exist
        // there as a settable property with that exact name.
        System.Action<string, Transform> subObjectCreate = delegate (string name, Transform parent)
        {
            System.Reflection.PropertyInfo pInfo = typeof(Entity).GetProperty(name);
            pInfo.SetValue(this, parent.gameObject.FindChildOrCreateGameObject(name), null);
        };
        // Each call assigns the child found or created under that name through the property of the
        // same name.
        subObjectCreate("Head", _myTransform);
        subObjectCreate("Center", _myTransform);
        subObjectCreate("Bottom", _myTransform);
        subObjectCreate("Body", _myTransform);
        // Body must already exist here, because Temp is parented under BodyTransform.
        subObjectCreate("Temp", BodyTransform);
    }

    /// <summary>
    /// Relies on Awake having created Temp; walking the children backwards keeps the indices still
    /// to visit valid if Kill removes a child.
    /// </summary>
    protected virtual void OnDisable()
    {
        // TempTransform 하위의 kill을 호출하지 않은 FXData들을 비활성화 처리 한다.
        for (int i = TempTransform.childCount - 1; i >= 0; i--)
        {
            Transform tempTransformChild = TempTransform.GetChild(i);
            FXData fx = tempTransformChild.GetComponent<FXData>();
            if (fx)
            {
                fx.Kill();
            }
        }
    }

    protected virtual void OnDestroy()
    {
        entityCount--;

        EntityManager.RemoveEntity(this);
    }
    #endregion

    /// <summary>
    /// Runs ResetCo as a coroutine; the base version ends at once, so subclasses supply the actual
    /// reset.
    /// </summary>
    public void Reset()
    {
        StartCoroutine(ResetCo());
    }

    protected virtual IEnumerator ResetCo()
    {
        yield break;
    }

    protected virtual void OnBeforKill()
    {

    }

    protected virtual IEnumerator OnKilling()
    {
        yield break;
    }

    protected virtual void OnAfterKill()
    {

    }

    /// <summary>
    /// Coroutines cannot start on an inactive object, so Kill does nothing when the object is
    /// inactive. Each call starts its own sequence.
    /// </summary>
    public void Kill(float delay = 0, System.Action<Entity> action = null)
    {
        if (this.gameObject.activeSelf)
        {
            StartCoroutine(KillWithDelay(delay, action));
        }
    }

    private IEnumerator KillWithDelay(float delay, System.Action<Entity> action)
    {
        // Runs at once, before the optional delay.
        OnBeforKill();

        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }

        // Waits for the subclass killing coroutine to finish before the callback and OnAfterKill
        // run.
        yield return StartCoroutine(OnKilling());

        if (action != null)
        {
            action.Invoke(this);
        }

        OnAfterKill();
    }

    #region Shadow
    /// <summary>
    /// An existing shadow is only reactivated, so its scale keeps the radius from when it was first
    /// built.
    /// </summary>
    public void CreateShadow()
    {
        if (_shadow)
        {
            _shadow.SetActive(true);
        }
        else
        {
            _shadow = Instantiate(Resources.Load<GameObject>("Game/Entity@Shadow"));
            _shadow.name = "Shadow";
            _shadow.transform.parent = BodyTransform;
            _shadow.transform.position = BottomPosition;
            _shadow.transform.localRotation = Quaternion.identity;
            // Scales the prefab by Radius / 0.5, so a radius of 0.5 gives scale 1 and a radius of
            // 1 gives scale 2.
            _shadow.transform.localScale = new Vector3(Radius / 0.5f, Radius / 0.5f, 1f);
        }
    }

    public void DeleteShadow()
    {
        if (_shadow)
        {
            _shadow.SetActive(false);
        }
    }
    #endregion

    #region Collsion
    /// <summary>
    /// Two circles, or any pairing that is not circle with rect, use the distance between the
    /// centers against the sum of radii, so touching counts as a hit.
    /// </summary>
    public static bool IsCollision(Entity entity1, Entity entity2)
    {
        if (entity1.colliderType == ColliderType.Circle && entity2.colliderType == ColliderType.Circle)
        {
            float dis = Vector3.Distance(entity1.CenterPosition, entity2.CenterPosition);
            return dis <= (entity1.Radius + entity2.Radius) ? true : false;
        }
        else if (entity1.colliderType == ColliderType.Rect && entity2.colliderType == ColliderType.Circle
            || entity1.colliderType == ColliderType.Circle && entity2.colliderType == ColliderType.Rect)
        {
            // Swaps the entities so entity1 is always the circle and entity2 the box.
            if (entity1.colliderType == ColliderType.Rect)
            {
                Entity temp = entity2;
                entity2 = entity1;
                entity1 = temp;
            }

            EntityColliderCircle circle1 = (EntityColliderCircle)entity1.entityCollider;
            EntityColliderBox rect2 = (EntityColliderBox)entity2.entityCollider;

            // 원의 중심을 기준으로 박스 좌표
            var c1 = new Vector3(entity1.CenterPosition.x - entity2.CenterPosition.x, entity1.CenterPosition.y - entity2.CenterPosition.y);

            // 회전 보정한 박스 좌표
            var c2 = Quaternion.AngleAxis(-rect2.angle, Vector3.forward);
            c1 = c2 * c1;

            // Tests the circle's bounding square against the box. Example: size (2,1), radius 0.5
            // and a local center of (2.4,0) give 1.9 ≤ 2, so it counts as a hit.
            if (c1.x - entity1.Radius <= rect2.size.x && c1.x + entity1.Radius >= -rect2.size.x &&
                c1.y - entity1.Radius <= rect2.size.y && c1.y + entity1.Radius >= -rect2.size.y)
            {
                return true;
            }

            return false;
        }
        else
        {
            // Rect with rect, or any pair involving None, is treated as two circles using Radius.
            float dis = Vector3.Distance(entity1.CenterPosition, entity2.CenterPosition);
            return dis <= (entity1.Radius + entity2.Radius) ? true : false;
        }
    }

    /// <summary>
    /// Same center-distance test on raw values; radii are taken as given, not scaled.
    /// </summary>
    public static bool IsCollision(Vector3 position1, float radius1, Vector3 position2, float radius2)
    {
        float dis = Vector3.Distance(position1, position2);
        return dis <= (radius1 + radius2) ? true : false;
    }
    #endregion
}
