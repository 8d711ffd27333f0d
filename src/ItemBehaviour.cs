/*
 * Represents one collectible item in the level as a Unity component: it keeps the item's physics
 * asleep while it is buried, writes its state and position to a database record, and animates what
 * happens when the item is picked up or sold. A pickup call starts FlyOutCoroutine, which picks a
 * sound and an optional highlight background in CheckAndSetBackGround, then waits for
 * UniversalFlyCoroutine to play "GetItemAnim". It may then fly the item to an on-screen sticker,
 * and it finishes in PostFlyOut, which credits the reward and queues the record for deletion.
 * Selling runs ToGoldCoroutine instead, and the idle and full-bag states use bobbing and jump
 * coroutines. These steps share state, haveBg, bg and wasCenterAnimation, so each public method
 * that starts a coroutine first stops all running ones.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;

[Serializable]
public class ItemBehaviour : MonoBehaviour, IGuidObject
{
	public string layers;
	/// <summary>
	/// Record holding this item's saved GUID, type, state, count and position; Save creates it on
	/// first use and PostFlyOut hands it to AddToDeletableList.
	/// </summary>
	protected DBDateItem dbData;

	public DBDateItem DbData {
		get {
			return dbData;
		}
		set {
			dbData = value;
		}
	}

    public GameObject SellAnimationCost;

    public SpriteRenderer SpriteRenderer;

    public GameObject PickupTrigger;

    /// <summary>
    /// When null, CheckAndSetBackGround never adds a collection background and PostFlyOut never
    /// raises CheckAchievment.
    /// </summary>
    public Collection AchievmentGroup;

    private GuidForObject guidForObject;

    public GuidForObject GuidForObject {
        get {
            // Uses Unity's bool conversion, so a destroyed GuidForObject also counts as missing
            // and is looked up again.
            if(!guidForObject)
            {
                guidForObject = GetComponent<GuidForObject>();
            }
            return guidForObject;
        }
    }

    /// <summary>
    /// Stack size, 1 unless SetCount changes it; PostFlyOut credits this many crystals or coins,
    /// and EnableText displays it.
    /// </summary>
    private int Count = 1;
    public bool IsUseableItem;
    public AbstractItem useableItem;
    public int price;
    public TextMesh countText;

    public void InitAsUseable(string guid)
    {
        // Looks up the item object by GUID in UseableItemController and forwards its AbstractItem
        // to the overload below.
        InitAsUseable(Singleton<UseableItemController>.Instance.GetItem(guid).GetComponent<AbstractItem>());
    }

    public void SetCount(int count)
    {
        this.Count = count;
    }

    public void EnableText()
    {
        // The label is only switched on for stacks above one; for a count of 1 it is left in
        // whatever active state it already has.
        if (countText != null && Count > 1)
        {
            countText.gameObject.SetActive(true);
            countText.text = Count.ToString();
        }
    }

    /// <summary>
    /// Only stores the item, its icon and the collider shape; IsUseableItem is not set here, yet
    /// Save and PostFlyOut read that flag to treat the item as useable.
    /// </summary>
    public void InitAsUseable(AbstractItem item)
    {
        useableItem = item;
        SpriteRenderer.sprite = item.GetIcon();
        BoxCollider2D _collider = GetComponent<BoxCollider2D>();
        // Keeps the collider's width and only flattens its height to 0.02.
        _collider.size = new Vector2(_collider.size.x, 0.02f);
        _collider.offset = new Vector2(_collider.offset.x, -0.0f);

    }



    public Guid ItemGUID
    {
        get { return GuidForObject.ItemGUID; }
    }

    public string ItemGUIDString
    {
        get { return GuidForObject.ItemGUIDString; }
    }

	public virtual bool IsSimple {
		get {
			return true;
		}
	}

	public virtual bool IsKey {
		get {
			return false;
		}
	}

	/// <summary>
	/// Stored in DBDateItem.State by Save, so the order of these values matters to saved records.
	/// </summary>
	public enum ItemState : int
	{
		Underground,
		IsDisapperaring,
		Disappeared,
		Free,
		IsFlyingToBag,
		InBag,
        IsSelling
	}

    public ItemState _state = ItemState.Underground;
    public ItemState state
    {
        get
        {
            return _state;
        }

        set
        {
            // Leaving Underground wakes the body and entering it puts the body to sleep; assigning
            // Underground while already Underground just calls Sleep again.
            if (_state == ItemState.Underground && value != ItemState.Underground)
            {
                RigidBody.WakeUp();
            }
            _state = value;
            if (_state == ItemState.Underground)
            {
                RigidBody.Sleep();
            }
        }
    }

    public bool isPortalItem = false;

    public bool isCrystalItem = false;

    public bool isGoldItem = false;

	public bool isRollBallItem = false;

    private Rigidbody2D _rigidBody;

    /// <summary>
    /// Being protected, this event can only be subscribed to from this class or a derived type;
    /// PostFlyOut raises it through RaiseCheckAchievment.
    /// </summary>
    protected event EventHandler CheckAchievment;

    protected void RaiseCheckAchievment()
    {
        if (CheckAchievment != null)
        {
            // The event args are passed as null, so handlers must not read them.
            CheckAchievment(this, null);
        }
    }

    private Rigidbody2D RigidBody
    {
        get
        {
            // Fetched from the same GameObject on first access and cached after that.
            return _rigidBody ?? (_rigidBody = GetComponent<Rigidbody2D>());
        }
    }

    /// <summary>
    /// Reading reports whether the body is kinematic. Setting true puts it to sleep, removes
    /// gravity, makes it kinematic and hides PickupTrigger. Setting false reverses this, and
    /// gravity is always restored to 1 whatever it was before.
    /// </summary>
    public bool IsContainded
    {
        get
        {
            return RigidBody.isKinematic;
        }
        set
        {
            if (value)
            {
                RigidBody.Sleep();
                RigidBody.gravityScale = 0;
                RigidBody.isKinematic = true;

                PickupTrigger.SetActive(false);
            }
            else
            {
                RigidBody.WakeUp();
                RigidBody.gravityScale = 1;
                RigidBody.isKinematic = false;

                PickupTrigger.SetActive(true);
            }
        }
    }

	public Transform cachedTransform;

	/// <summary>
	/// Fills the public cachedTransform on first access, unless a value was already assigned to it.
	/// </summary>
	public Transform Transform {
		get {
			if (cachedTransform == null) {
				cachedTransform = transform;
			}
			return cachedTransform;
		}
	}

	/// <summary>
	/// The three objects made by SetPortalBackground, SetQuestBackground or SetAchievBackground,
	/// kept so that DisableBg can hide them.
	/// </summary>
	List<GameObject> bgGoList;

    public bool haveBg = false;

    private Transform bg;

    /// <summary>
    /// Picks the find sound and, for some items, a highlight background. An item that is already
    /// highlighted, useable, crystal, roll ball, gold or a key, or that has no AchievmentGroup,
    /// gets only OBJECT_FIND. A portal item with no AchievmentGroup therefore stops there and never
    /// reaches the portal branch.
    /// </summary>
    private void CheckAndSetBackGround()
    {
        if (this.haveBg || IsUseableItem ||
            this.isCrystalItem || isRollBallItem ||
            this.isGoldItem)
        {

            SoundsController.instance.PlaySound(AudioTypes.OBJECT_FIND);
            return;
        }


        if (this is KeyBehaviour)
        {
            SoundsController.instance.PlaySound(AudioTypes.OBJECT_FIND);
            return;
        }

        if (AchievmentGroup == null)
        {
            SoundsController.instance.PlaySound(AudioTypes.OBJECT_FIND);
            return;
        }

        // Applies when ItemsController lists an item with the same GUID string and
        // CollectionController has not yet marked that GUID collected; SetAchievBackground plays
        // NEW_OBJECT_FIND itself before the call below.
        if (Singleton<ItemsController>.Instance.items.Any(behaviour => behaviour.ItemGUIDString.Equals(ItemGUIDString)) &&
            !Singleton<CollectionController>.Instance.IsItemCollected(ItemGUIDString))
        {
            SetAchievBackground();
            SoundsController.instance.PlaySound(AudioTypes.NEW_OBJECT_FIND);
            return;
        }

        if(isPortalItem)
        {
            // SetPortalBackground plays NEW_OBJECT_FIND itself, so this branch returns without
            // playing another sound.
            SetPortalBackground();
            return;
        }

        SoundsController.instance.PlaySound(AudioTypes.NEW_OBJECT_FIND);
    }

	public virtual void Save()
	{
        // The first save fixes the record's GUID and type: a useable item stores its
        // AbstractItem's GUID as USEABLE, and any other item stores its own GUID as SIMPLE.
        if (dbData == null)
        {
            dbData = new DBDateItem();
            dbData.Guid = IsUseableItem ? useableItem.ItemGUID.ToString() : this.ItemGUIDString;
            dbData.ItemType = IsUseableItem ? ItemsTypes.USEABLE : ItemsTypes.SIMPLE;
        }

        // State and count are written into the record before the position check, so they change in
        // the record object even when AddObject is skipped below.
        dbData.State = state;
        dbData.Count = Count;

        // Exact float comparison: AddObject is only called when the world X or Y differs from the
        // stored values.
        if (transform.position.x == dbData.PositionX && transform.position.y == dbData.PositionY) { return; };
        
		dbData.PositionX = transform.position.x;
		dbData.PositionY = transform.position.y;

        Singleton<DBController>.Instance.AddObject(dbData);
	}

	/// <summary>
	/// Builds a portal background from three ItemsController prefabs: bg under the sprite, a top
	/// piece under bg and a text piece under the top. Unlike SetAchievBackground it does not check
	/// haveBg first, so each call adds three more objects to bgGoList.
	/// </summary>
	void SetPortalBackground()
	{
		haveBg = true;

        if (bgGoList == null)
        {
            bgGoList = new List<GameObject>();
        }

        SoundsController.instance.PlaySound(AudioTypes.NEW_OBJECT_FIND);

        this.bg = Instantiate<GameObject>(Singleton<ItemsController>.Instance.specialTeleport).transform;
        Transform bg_top = Instantiate<GameObject>(Singleton<ItemsController>.Instance.specialTeleportTop).transform;
        Transform bg_top_text = Instantiate<GameObject>(Singleton<ItemsController>.Instance.specialTeleportTopText).transform;

        // SetParent keeps world position here, so the local scale, position and rotation are set
        // afterwards to place the pieces relative to their parents.
        bg.SetParent(SpriteRenderer.transform);
        bg_top.SetParent(bg.transform);
        bg_top_text.SetParent(bg_top);

        // bg starts at zero scale and stays invisible until BGScaleChangeCoroutine grows it; its
        // children follow its scale.
        bg.localScale = Vector3.zero;
        bg_top.localScale = new Vector3(1, 1, 1);
        bg_top_text.localScale = new Vector3(0.1f, 0.1f, 0.1f);

        bg.localPosition = new Vector3(0, 0, 0);
        bg_top.localPosition = new Vector3(0, 0.45f, 0);
        bg_top_text.localPosition = new Vector3(0.012f, -0.019f, 0);

        bg.localRotation = Quaternion.Euler(Vector3.zero);
        bg_top.localRotation = Quaternion.Euler(Vector3.zero);
        bg_top_text.localRotation = Quaternion.Euler(Vector3.zero);

        bgGoList.Add(bg.gameObject);
        bgGoList.Add(bg_top.gameObject);
        bgGoList.Add(bg_top_text.gameObject);
    }

    /// <summary>
    /// Scales the shared bg field from start to end over about 0.2 s. At 60 fps t rises by about
    /// 0.083 per frame, so it takes roughly 12 frames; Vector3.Lerp clamps t, so a last step past 1
    /// lands exactly on end.
    /// </summary>
    IEnumerator BGScaleChangeCoroutine(Vector3 start, Vector3 end)
    {
        float t = 0;
        float time = 0.2f;

        while(t < 1)
        {
            t += Time.deltaTime / time;

            bg.localScale = Vector3.Lerp(start, end, t);

            yield return 0;
        }
    }

    /// <summary>
    /// Same layout and sound as SetPortalBackground, but built from the quest prefabs.
    /// </summary>
    void SetQuestBackground()
    {
        haveBg = true;

        if (bgGoList == null)
        {
            bgGoList = new List<GameObject>();
        }

        SoundsController.instance.PlaySound(AudioTypes.NEW_OBJECT_FIND);

        this.bg = Instantiate<GameObject>(Singleton<ItemsController>.Instance.specialQuest).transform;
        Transform bg_top = Instantiate<GameObject>(Singleton<ItemsController>.Instance.specialQuestTop).transform;
        Transform bg_top_text = Instantiate<GameObject>(Singleton<ItemsController>.Instance.specialQuestTopText).transform;

        bg.SetParent(SpriteRenderer.transform);
        bg_top.SetParent(bg.transform);
        bg_top_text.SetParent(bg_top);

        bg.localScale = Vector3.zero;
        bg_top.localScale = new Vector3(1, 1, 1);
        bg_top_text.localScale = new Vector3(0.1f, 0.1f, 0.1f);

        bg.localPosition = new Vector3(0, 0, 0);
        bg_top.localPosition = new Vector3(0, 0.45f, 0);
        bg_top_text.localPosition = new Vector3(0.012f, -0.019f, 0);

        bg.localRotation = Quaternion.Euler(Vector3.zero);
        bg_top.localRotation = Quaternion.Euler(Vector3.zero);
        bg_top_text.localRotation = Quaternion.Euler(Vector3.zero);

        bgGoList.Add(bg.gameObject);
        bgGoList.Add(bg_top.gameObject);
        bgGoList.Add(bg_top_text.gameObject);
    }

    void SetAchievBackground()
	{
        // Returns without doing anything if a background is already present, so a second call
        // makes no duplicate objects and plays no sound.
        if (this.haveBg)
            return;

		if (bgGoList == null)
		{
			bgGoList = new List<GameObject>();
		}

        SoundsController.instance.PlaySound(AudioTypes.NEW_OBJECT_FIND);

        haveBg = true;

		bg = Instantiate<GameObject>(Singleton<ItemsController>.Instance.specialCollection).transform;
        Transform bg_top = Instantiate<GameObject>(Singleton<ItemsController>.Instance.specialCollectionTop).transform;
        Transform bg_top_text = Instantiate<GameObject>(Singleton<ItemsController>.Instance.specialCollectionTopText).transform;


        bg.SetParent(SpriteRenderer.transform);
        bg_top.SetParent(bg.transform);
        bg_top_text.SetParent(bg_top);

        bg.localScale = Vector3.zero;
        bg_top.localScale = new Vector3(1, 1, 1);
        bg_top_text.localScale = new Vector3(0.1f, 0.1f, 0.1f);

        bg.localPosition = new Vector3(0, 0, 0);
        bg_top.localPosition = new Vector3(0, 0.45f, 0);
        bg_top_text.localPosition = new Vector3(0.012f, -0.019f, 0);

        bg.localRotation = Quaternion.Euler(Vector3.zero);
        bg_top.localRotation = Quaternion.Euler(Vector3.zero);
        bg_top_text.localRotation = Quaternion.Euler(Vector3.zero);

        bgGoList.Add(bg.gameObject);
        bgGoList.Add(bg_top.gameObject);
        bgGoList.Add(bg_top_text.gameObject);
    }

    // Use this for initialization
    void Awake()
    {
        // Items start frozen and with their pickup trigger hidden until a later IsContainded =
        // false releases them.
        IsContainded = true;

        SpriteRenderer.sortingOrder = 27;

        BoxCollider2D _collider = GetComponent<BoxCollider2D>();
        // Without a BoxCollider2D the method stops here, so neither the collider size nor the
        // continuous collision mode is applied.
        if (_collider == null) return;

        _collider.size = new Vector2(0.5f, 0.1f);

		RigidBody.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
		if (!RigidBody.isKinematic)
		{
			RigidBody.isKinematic = true;
			RigidBody.isKinematic = false;
		}
    }

    void OnDisable()
    {
    }

    [Obsolete]
    IEnumerator DisappearCoroutine()
	{
		state = ItemState.IsDisapperaring;

		float scale = transform.localScale.x;
		while (scale != 0) {
			scale = Mathf.Max (0, scale - 0.05f);
			this.transform.localScale = new Vector3 (scale, scale, 1);
			yield return null;
		}
		state = ItemState.Disappeared;
	}

	public void SetState(ItemState state)
	{
		this.state = state;
	}

	/// <summary>
	/// Runs the whole pickup sequence in order: mark the item as flying, choose sound and
	/// background, play the shared fly animation, fly to the matching sticker if any, then settle
	/// the reward in PostFlyOut.
	/// </summary>
	IEnumerator FlyOutCoroutine(Vector2 start, Vector2 end, float cbhValue, CrystalController crystals = null, bool questItem = false)
	{
		state = ItemState.IsFlyingToBag;
        bagBarValue = cbhValue;
        
        CheckAndSetBackGround();


        // haveBg can also be true from a background added before this pickup.
        if (haveBg){
            StartCoroutine(BGScaleChangeCoroutine(Vector3.zero, new Vector3(1f, 1f, 1f)));
        }

        if (this is KeyBehaviour || this.isCrystalItem || this.isRollBallItem || this.isGoldItem)
        {
            SoundsController.instance.PlaySoundSecondary(AudioTypes.NEW_OBJECT_FLY);
        }

		// Gives the animation trigger a reference back to this item; every pickup adds another
		// such component to the sprite object.
		SpriteRenderer.gameObject.AddComponent<ItemBehaviourAnimationTrigger>().itemBehaviour = this;

        yield return StartCoroutine(UniversalFlyCoroutine());

        // The checks run in this order, so an item flagged both gold and crystal follows only the
        // gold path; items that match none of these skip straight to PostFlyOut.
        if (this.isGoldItem)
        {
            yield return StartCoroutine(FlyToQuestStickerCoroutine(Singleton<MoneyController>.Instance.FlyGoldTarget, new Vector3(0.05f, -0.25f)));
        }
        else if(this.isCrystalItem)
        {
            yield return StartCoroutine(FlyToQuestStickerCoroutine(Singleton<CrystalController>.Instance.FlyCrystalTarget, new Vector3(0.05f, -0.25f)));
        }
        else if(this.isRollBallItem)
        {
            RollController.instance.sticker.gameObject.SetActive(true);
            yield return StartCoroutine(FlyToQuestStickerCoroutine(RollController.instance.sticker.transform, new Vector3(0.05f, -0.2f)));
        }
        else if(this.isPortalItem)
        {
            yield return StartCoroutine(FlyToPortalStickerCoroutine());
        }
        else if (this is KeyBehaviour)
        {
            yield return StartCoroutine(FlyToKeyStickerCoroutine());
        }

        PostFlyOut(cbhValue, crystals, questItem);
	}

    /// <summary>
    /// Flies the item to the key sticker's position, offset by offsetFly, shrinking it from that
    /// sticker's local scale to a third of it. The duration is the distance from the fixed start to
    /// the target divided by 8 and is recomputed each frame while the target moves; a distance of 4
    /// gives about 0.5 s.
    /// </summary>
    IEnumerator FlyToPortalStickerCoroutine()
    {
        if (isPortalItem)
        {
            PortalController.instance.EnableSticker();
        }

        SoundsController.instance.PlaySoundSecondary(AudioTypes.NEW_OBJECT_FLY);
        
        animBlock = true;

        GameObject go = Singleton<InventoryItemsController>.Instance.keySticker.gameObject;
        Transform target = go.transform;

        Vector3 start = this.transform.position;
        Vector3 startScale = go.transform.localScale;
        Vector3 endScale = go.transform.localScale / 3;
        SpriteRenderer.sortingLayerName = "UI";
        SpriteRenderer.sortingOrder = 40;

        float time = 0;
        float t = Vector3.Distance(start, target.position) / 8;
        while (time < 1)
        {
            t = Vector3.Distance(start, target.position) / 8;
            time += Time.deltaTime / (t);
            transform.position = Vector3.Lerp(start, target.position + offsetFly, time);
            transform.localScale = Vector3.Lerp(startScale, endScale, time);
            yield return null;
        }
    }

    /// <summary>
    /// Same flight as the portal version, speed 8 and target the key sticker; once it lands, the
    /// sticker's TryShowKey is called.
    /// </summary>
    protected IEnumerator FlyToKeyStickerCoroutine()
    {
        animBlock = true;

        GameObject go = Singleton<InventoryItemsController>.Instance.keySticker.gameObject;
        Transform target = go.transform;

        Vector3 start = this.transform.position;
        Vector3 startScale = go.transform.localScale;
        Vector3 endScale = go.transform.localScale / 3;
		SpriteRenderer.sortingLayerName = "UI";
		SpriteRenderer.sortingOrder = 40;

        float time = 0;
        float t = Vector3.Distance(start, target.position) / 8;
        while (time < 1)
        {
            t = Vector3.Distance(start, target.position) / 8;
            time += Time.deltaTime / (t);
            transform.position = Vector3.Lerp(start, target.position + offsetFly, time);
			transform.localScale = Vector3.Lerp(startScale, endScale, time);
			yield return null;
		}

        Singleton<InventoryItemsController>.Instance.keySticker.TryShowKey();
	}

	/// <summary>
	/// Flies to the given target plus offset and shrinks the item to a fifth of its own scale. The
	/// duration is the distance divided by 6, so 3 units take about 0.5 s. On the final step it
	/// breaks without yielding, so the caller continues in the same frame the item lands.
	/// </summary>
	IEnumerator FlyToQuestStickerCoroutine(Transform target, Vector3 offset)
	{
		animBlock = true;
		Vector3 start = this.transform.position;
		Vector3 startScale = this.transform.localScale;
		Vector3 endScale = this.transform.localScale / 5;
		SpriteRenderer.sortingLayerName = "UI";
		SpriteRenderer.sortingOrder = 40;
		
		float time = 0;
		float t = Vector3.Distance(start, target.position) / 6;
		while (time < 1)
		{
			t = Vector3.Distance(start, target.position) / 6;
			time += Time.deltaTime / (t);
			transform.position = Vector3.Lerp(start, target.position + offset, time);
			transform.localScale = Vector3.Lerp(startScale, endScale, time);
            if (time < 1)
            {
                yield return null;
            }
            else
            {
                break;
            }
        }

    }

    /// <summary>
    /// Set by OnCenterFlyAnimation and consumed, then reset, by UniversalFlyCoroutine.
    /// </summary>
    private bool wasCenterAnimation = false;

	public void OnCenterFlyAnimation()
	{
		wasCenterAnimation = true;
	}

    /// <summary>
    /// Set from cbhValue when the fly-out starts and zeroed when PostFlyOut finishes.
    /// </summary>
    private float bagBarValue;

    /// <summary>
    /// Resets scale and rotation, plays "GetItemAnim" on the sprite's Animation and checks every
    /// frame until the clip ends. The do-while yields at least once before it checks isPlaying.
    /// </summary>
    IEnumerator UniversalFlyCoroutine()
	{
		transform.localScale = new Vector3(1f, 1f, 1f);
		transform.localRotation = Quaternion.Euler(0, 0, 0);
		animBlock = true;
		var anim = SpriteRenderer.GetComponent<Animation>();
		anim.Play("GetItemAnim");
		do {
			// When the center flag arrives, any background shrinks away. Portal, key, crystal,
			// gold and roll ball items stop the clip here so they can go on to their sticker
			// flight.
			if (wasCenterAnimation) {

				wasCenterAnimation = false;

                if(this.haveBg)
                {
                    StartCoroutine(BGScaleChangeCoroutine(new Vector3(1f, 1f, 1f),Vector3.zero));
                }

				if (isPortalItem || this is KeyBehaviour || isCrystalItem || isGoldItem || isRollBallItem) {
					anim.Stop();
					break;
				}
			}
			yield return null;
		} while (anim.isPlaying);
		// Only plain bag or quest items hide their sprite object at the end; the other kinds stay
		// visible because they keep flying on screen.
		if (!isPortalItem && !(this is KeyBehaviour) && !isGoldItem && !isCrystalItem && !isRollBallItem)
		{
			anim.gameObject.SetActive(false);
		}
	}

    /// <summary>
    /// Converted from Vector2, so z is 0; it puts the landing point 0.25 below the key sticker.
    /// </summary>
    readonly static Vector3 offsetFly = new Vector2(0f, -0.25f);


    /// <summary>
    /// Crystal, gold, roll ball, portal and useable items return early after destroying themselves.
    /// </summary>
    private void PostFlyOut(float cbhValue, CrystalController crystals, bool questItem)
    {
        PickupTrigger.GetComponent<ItemPickupTrigger>().SetValue(false);

        if (isCrystalItem)
        {
            Singleton<CrystalController>.Instance.AddCrystals(Count);

            bagBarValue = 0;

            Singleton<DBController>.Instance.AddToDeletableList(this.dbData);
            // Gold items below are removed from this same crystalsItems list.
            Singleton<ItemsController>.Instance.crystalsItems.Remove(this);
            Destroy(gameObject);
            return;
        }
        else if (isGoldItem)
        {
            Singleton<MoneyController>.Instance.AddMoney(Count);

            bagBarValue = 0;

            Singleton<DBController>.Instance.AddToDeletableList(this.dbData);
            Singleton<ItemsController>.Instance.crystalsItems.Remove(this);
            Destroy(gameObject);
            return;
        }
		else if (isRollBallItem)
		{
			RollController.instance.OnGetBall();

			bagBarValue = 0;

            Singleton<DBController>.Instance.AddToDeletableList(this.dbData);
            Destroy(gameObject);
            return;
		}
		else if (isPortalItem)
		{
			PortalController.instance.CollectPart(this);

			bagBarValue = 0;

			Singleton<DBController>.Instance.AddToDeletableList(this.dbData);
			Singleton<ItemsController>.Instance.Items.Remove(this);

            Destroy(gameObject);
            return;
		}
		else if (IsUseableItem)
		{
			bagBarValue = 0;

			(useableItem as IBuyAble).OnBuy(true);

			Singleton<ItemsController>.Instance.useableItemsBehaviour.Remove(this);
            Singleton<DBController>.Instance.AddToDeletableList(this.dbData);
            Destroy(gameObject);
            return;
		}

		// Keys removed here do not return; like the crystals-controller, bag and quest cases they
		// fall through to the shared tail below. There their record is passed to
		// AddToDeletableList again and Destroy is called once more.
		if (this is KeyBehaviour) {
			Singleton<ChestController>.Instance.Remove(this as KeyBehaviour);

            Singleton<DBController>.Instance.AddToDeletableList(this.dbData);
            Destroy (gameObject);
		}
		else if (crystals != null)
		{
			crystals.AddCrystals(1);
			Destroy(gameObject);
		} else if (!questItem)
        {
            Singleton<BagController>.Instance.UpdateBag();
            gameObject.SetActive(false);
        } 

		state = ItemState.InBag;
        
        Singleton<DBController>.Instance.AddToDeletableList(this.dbData);
        if (this is KeyBehaviour)
		{
			Destroy(gameObject);
        }
        else if (AchievmentGroup != null)
        {
            RaiseCheckAchievment();
        }

        bagBarValue = 0;
    }

    /// <summary>
    /// Scales the item by its distance d to end, peaking at 1 halfway. With a total distance of 4
    /// the half is 2: d = 3 gives 2/3, d = 2 gives 1 and d = 1 gives 0.5. It loops for as long as
    /// state stays IsFlyingToBag.
    /// </summary>
    IEnumerator FlyOutScaleCoroutine(Vector3 start, Vector3 end)
    {
		float distance = (start - end).magnitude;
		float halfDistance = distance * 0.5f;
        while(state == ItemState.IsFlyingToBag)
        {
			float d = (transform.position - end).magnitude;
			float scale = 0f;
			if (d < halfDistance) {
				scale = d / halfDistance;
			} else
			{
				scale = halfDistance / d;
			}

			transform.localScale = new Vector3(scale, scale, scale);

			yield return null;
        }
    }

    /// <summary>
    /// Sell animation. The item bounces above the player, shows its price, shrinks away, pays out
    /// and is destroyed. end is 0.5 above the player and the bounce target 0.3 higher, so speed =
    /// 0.8 / 0.15 ≈ 5.33 units per second.
    /// </summary>
    IEnumerator ToGoldCoroutine(PlayerController pc)
    {
        state = ItemState.IsSelling;

        Vector3 start = pc.transform.position;
        Vector3 end = start + Vector3.up / 2;

        SoundsController.instance.PlaySoundUI(AudioTypes.GOLD_GET);

        SpriteRenderer.gameObject.SetActive(true);
        SpriteRenderer.color = Color.white;
        SpriteRenderer.transform.localPosition = Vector3.zero;
        SpriteRenderer.transform.localScale = Vector3.one;

        transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);

        SpriteRenderer.sortingLayerName = "Player";
        SpriteRenderer.sortingOrder = -1;

        transform.rotation = Quaternion.identity;
        transform.position = start;

        float bounceEndY = end.y + 0.3f;
        float speed = (bounceEndY - start.y) / TOGOLD_FLYUP_TIME;

        float startTime = Time.time;
        float startY = transform.position.y;

        // Rise phase: it passes end.y + 0.1, 0.6 above the start, after about 0.11 s.
        while (transform.position.y < end.y + 0.1f)
        {
            transform.position = new Vector2(transform.position.x, startY + speed * (Time.time - startTime));
            yield return null;
        }

        startTime = Time.time;
        startY = transform.position.y;

        // Falls back at half speed, about 2.67 units per second, until it is below end.y, then
        // rises at that same speed past end.y + 0.1 again.
        while (transform.position.y > end.y)
        {
            transform.position = new Vector2(transform.position.x, startY - speed / 2 * (Time.time - startTime));
            yield return null;
        }

        startTime = Time.time;
        startY = transform.position.y;

        while (transform.position.y < end.y + 0.1f)
        {
            transform.position = new Vector2(transform.position.x, startY + (speed / 2) * (Time.time - startTime));
            yield return null;
        }

        SellAnimationCost.SetActive(true);
        SellAnimationCost.transform.position = transform.position;
        SellAnimationCost.transform.localScale = Vector3.zero;
        int cost = Singleton<MapController>.Instance.GetCostForItem(this);
        // The shown price and the money paid below use the same formula: cost times the sell
        // modifier, truncated to int.
        SellAnimationCost.transform.Search("Text").gameObject.GetComponent<TextMesh>().text = ((int)(cost * Singleton<BuffController>.Instance.GetSellItemGoldModify())).ToString();

        float scaleSpeed = 7;

        startTime = Time.time;
        // The price popup grows at 7 per second up to 1.5, about 0.21 s, while the sprite shrinks
        // from 1.5 at 14 per second and is clamped to 0 after about 0.11 s.
        while (SellAnimationCost.transform.localScale.x < 1.5)
        {
            float calcScale = scaleSpeed * (Time.time - startTime);
            float revScale = 1.5f - scaleSpeed * 2 * (Time.time - startTime);
            if (revScale <= 0) revScale = 0;

            SpriteRenderer.transform.localScale = new Vector3(revScale, revScale, revScale);
            SellAnimationCost.transform.localScale = new Vector3(calcScale, calcScale, calcScale);

            yield return null;
        }

        yield return new WaitForSeconds(0.5f);

        SellAnimationCost.SetActive(false);
        Singleton<MoneyController>.Instance.AddMoneyWithoutSound((int)(cost * Singleton<BuffController>.Instance.GetSellItemGoldModify()));

        Destroy(this.gameObject);
        yield break;
    }

    bool sellAnim = false;

    public void OnSellEnd()
    {
        sellAnim = false;
    }


    /// <summary>
    /// Marks the item Free and bobs its sprite up and down by 0.02 using sin(time * 5), a period of
    /// about 1.26 s. It updates only every 0.1 s, so the motion is stepped, and it loops until
    /// another entry point stops all coroutines.
    /// </summary>
    IEnumerator WaitForPickupCoroutine()
    {
        state = ItemState.Free;
        transform.localScale = Vector3.one;
        transform.localRotation = Quaternion.identity;

        Vector3 defaultPosition = SpriteRenderer.transform.localPosition;
        Vector3 currentPosition = SpriteRenderer.transform.localPosition;

        while (true)
        {
            float delta = Mathf.Sin(Time.time * 5) * 0.02f;
            currentPosition.y = defaultPosition.y + delta;
            SpriteRenderer.transform.localPosition = currentPosition;
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Jumps the sprite 0.2 up and back over 0.3 s in total, at 0.2 / 0.15 ≈ 1.33 units per second.
    /// It then snaps to the exact start position, so frame timing leaves no drift, before it
    /// resumes bobbing.
    /// </summary>
    IEnumerator NoSpaceInBagCoroutine()
    {
        transform.localScale = Vector3.one;
        // Zeroing the sprite offset first also makes zero the rest height used by the bobbing that
        // follows.
        SpriteRenderer.transform.localPosition = Vector3.zero;

        float startTime = Time.time;
        float speed = NOSPACE_UP_DELTA / (NOSPACE_JUMP_TIME / 2);
        float endTime = startTime + NOSPACE_JUMP_TIME / 2;

        Vector3 position = SpriteRenderer.transform.localPosition;
        while (Time.time < endTime)
        {
            Vector3 pos = position;
            pos.y += speed * (Time.time - startTime);
            SpriteRenderer.transform.localPosition = pos;
            yield return null;
        }

        startTime = Time.time;
        endTime = startTime + NOSPACE_JUMP_TIME / 2;

        Vector3 topPosition = SpriteRenderer.transform.localPosition;
        while (Time.time < endTime)
        {
            Vector3 pos = topPosition;
            pos.y -= speed * (Time.time - startTime);
            SpriteRenderer.transform.localPosition = pos;
            yield return null;
        }

        SpriteRenderer.transform.localPosition = position;

        StartCoroutine(WaitForPickupCoroutine());
    }

    public void NoSpaceInBag()
    {
        SoundsController.instance.PlaySoundSecondary(AudioTypes.FULL_BAG);

        StatsController.instance.ShowBag();
        StopAllCoroutines();


        StartCoroutine(NoSpaceInBagCoroutine());
    }

    public void WaitForPickup()
    {
        StopAllCoroutines();
        StartCoroutine(WaitForPickupCoroutine());
    }

    public void Disappear()
    {
        StopAllCoroutines();
        state = ItemState.Disappeared;
    }

    /// <summary>
    /// Each pickup entry point reactivates the object, freezes its physics, cancels idle bobbing or
    /// other running coroutines, and then starts the fly-out. This one uses no crystal controller
    /// and does not set the quest flag, so PostFlyOut's bag path runs.
    /// </summary>
    public void PickupAsItem(Vector2 start, Vector2 end, BagController bag, float bagBarValue)
    {
        gameObject.SetActive(true);
        IsContainded = true;
        StopAllCoroutines();
        StartCoroutine(FlyOutCoroutine(start, end, bagBarValue));
    }

    public void PickupAsCrystal(Vector2 start, Vector2 end, CrystalController crystals)
    {
        gameObject.SetActive(true);
        IsContainded = true;
        StopAllCoroutines();
        StartCoroutine(FlyOutCoroutine(start, end, 0, crystals));
    }

    public void PickupAsQuest(Vector2 start, Vector2 end)
    {
        gameObject.SetActive(true);
        IsContainded = true;
        StopAllCoroutines();
        StartCoroutine(FlyOutCoroutine(start, end, 0, null, true));
    }

    /// <summary>
    /// Returns the sell enumerator without starting it, so the caller has to run it; physics
    /// containment is left as it is.
    /// </summary>
    public IEnumerator ToGoldAsCoroutine(PlayerController pc)
    {
        gameObject.SetActive(true);
        StopAllCoroutines();
        return ToGoldCoroutine(pc);
    }

    /// <summary>
    /// The trigger object is hidden even when it has no ItemPickupTrigger, in which case this
    /// returns false.
    /// </summary>
    public bool PickupAndDisableTrigger()
    {
        ItemPickupTrigger trigger = PickupTrigger.GetComponent<ItemPickupTrigger>();
        PickupTrigger.SetActive(false);
        if (trigger != null)
        {
            return trigger.OnTriggerBool();
        }
        return false;
    }

    /// <summary>
    /// Hides the background objects without destroying them. Clearing haveBg lets
    /// CheckAndSetBackGround build a new set on a later pickup, and that set is added to the same
    /// list.
    /// </summary>
    public void DisableBg()
    {
        if (this.haveBg)
        {
            this.haveBg = false;
            this.bgGoList.ForEach((GameObject o) => o.SetActive(false));
        }
    }

    /// <summary>
    /// Total duration and height of the jump used by NoSpaceInBagCoroutine.
    /// </summary>
    float NOSPACE_JUMP_TIME = 0.3f;
    float NOSPACE_UP_DELTA = 0.2f;

    public int GetCount()
    {
        return this.Count;
    }

    private const int FLYOUT_FRAME_COUNT = 15 * 15;
    private const float FLYOUT_TIME = 0.5f;
    private const float TOGOLD_FLYUP_TIME = 0.15f;
    private const float TOGOLD_SCALE_TIME = 0.15f;
    public Animation Animation;
    private bool animBlock;
}
