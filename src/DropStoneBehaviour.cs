/*
 * A round stone that stays fixed in the map until ShakeAndDrop is called. It then shakes its
 * sprite, digs out the filled block under it and switches to a falling physics body. While the
 * stone is undropped its collider is off and gravity is zero. The drop state turns both on and
 * moves the sprite to the Map sorting layer. Any collision after that breaks the stone. Break
 * queues its database record for deletion and spawns dust and fragments, and OnDestroy removes the
 * stone from StonesController's list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class DropStoneBehaviour : BreakableMonoBehaviour {

    public GameObject DropDustAnimation;

    public SpriteRenderer RendererGameObject;

    public DBDataStone _data;

    public DBDataStone data
    {
        get
        {
            return _data;
        }
        set
        {
            _data = value;
        }
    }

    public AudioDistanceSource audioSource;
    
    /// <summary>
    /// Set only by SetToDropState and SetToUndropState. Save uses it to choose which stones to
    /// write and how to store Y.
    /// </summary>
    bool isDropped;
    private Collider2D _collider2D;

    /// <summary>
    /// The component is looked up on first use and cached in the backing field.
    /// </summary>
    private Collider2D collider2D
    {
        get
        {
            return _collider2D ?? (_collider2D = GetComponent<Collider2D>());
        }
    }
    
    private Rigidbody2D _rigidbody2D;
    /// <summary>
    /// Set by ShakeAndDrop. It lengthens the shake, is passed to DigBlock, and moves the
    /// achievement count from the start of the shake to Drop.
    /// </summary>
    private bool sourceIsGeneration;

    private Rigidbody2D rigidbody2D
    {
        get
        {
            return _rigidbody2D ?? (_rigidbody2D = GetComponent<Rigidbody2D>());
        }
    }

	/// <summary>
	/// Fails fast if either inspector reference is unset. The body is put to sleep so the stone
	/// does not move before it is dropped.
	/// </summary>
	void Awake () {
	    if (DropDustAnimation == null)
	    {
	        throw new NullReferenceException("DropDustAnimation");
	    }
	    if (RendererGameObject == null)
	    {
	        throw new NullReferenceException("RendererGameObject");
	    }
        audioSource = GetComponent<AudioDistanceSource>();
        
        rigidbody2D.Sleep();
    }

    /// <summary>
    /// When full is false, only dropped stones are written. An undropped stone stores its Y negated
    /// and a dropped one stores it as is: y = -5 is saved as 5 when undropped and as -5 when
    /// dropped.
    /// </summary>
    public void Save(bool full)
    {
        if (!full && !isDropped)
        {
            return;
        }
        data.Sprite = RendererGameObject.sprite.name;
        data.Circle = true;
        data.PositionX = transform.position.x;
        if (isDropped)
        {
            data.PositionY = transform.position.y;
        }
        else
        {
            data.PositionY = -transform.position.y;
        }
        Singleton<DBController>.Instance.AddObject(data, false);
    }
    
    
    public void OnDestroy()
    {
        Singleton<StonesController>.Instance.RemoveRoundStone(this);
    }

    /// <summary>
    /// Freezes the stone in place: no collisions, no gravity, and the sprite is drawn on the Items
    /// layer.
    /// </summary>
    public void SetToUndropState()
    {
        isDropped = false;

        collider2D.enabled = false;

        rigidbody2D.Sleep();
        rigidbody2D.gravityScale = 0;

        RendererGameObject.sortingLayerName = "Items";
        RendererGameObject.sortingOrder = 0;  
    }

    /// <summary>
    /// The counterpart of SetToUndropState. It re-enables collisions and gravity so the stone
    /// falls, and draws the sprite on the Map layer at order 2.
    /// </summary>
    public void SetToDropState()
    {
        isDropped = true;
        collider2D.enabled = true;
        rigidbody2D.WakeUp();
        rigidbody2D.gravityScale = 1;
        RendererGameObject.sortingLayerName = "Map";
        RendererGameObject.sortingOrder = 2;
    }

    /// <summary>
    /// Shakes only the sprite child, not the body, for as long as the elapsed time stays under 3
    /// seconds. For a generated stone the start is pushed 3 s ahead, so elapsed begins near -3 and
    /// the shake lasts about 6 s.
    /// </summary>
    IEnumerator ShakeCoroutine()
    {
        audioSource.StartPlay(SoundsController.instance.sounds.FirstOrDefault(entry => entry.code.Equals(AudioTypes.ROCK_START_FAll)).sound);
        DateTime startTime = DateTime.UtcNow;
        if (sourceIsGeneration)
        {
            startTime = startTime.AddSeconds(3);
        }
        while ((DateTime.UtcNow - startTime).TotalSeconds < 3)
        {
            var position = Vector2.zero;
            // Sine and cosine with the same amplitude move the sprite around a circle of radius
            // 0.05. At 25 rad/s one turn takes about 0.25 s.
            position.x = Mathf.Sin(Time.time*25f)*0.05f;
            position.y = Mathf.Cos(Time.time*25f)*0.05f;

            RendererGameObject.transform.localPosition = position;
            yield return null;
        }
        Drop();
    }

    void Drop()
    {
        audioSource.StartPlay(SoundsController.instance.sounds.FirstOrDefault(entry => entry.code.Equals(AudioTypes.ROCK_FALL)).sound);
        var animation = Instantiate(DropDustAnimation, transform.position, DropDustAnimation.transform.rotation);
        // Turning the new instance off and then on runs its disable and enable callbacks again.
        animation.SetActive(false);
        animation.SetActive(true);
        GameObject go;
        ItemBehaviour ib;
        var destroyedBlock = Singleton<MapController>.Instance.getBC(transform.position) as FilledBlockController;
        // If no filled block lies under the stone, Drop returns here. SetToDropState is then never
        // called, so the stone stays undropped.
        if (destroyedBlock == null) { return; }
        List<BlockController> blockControllers;
        List<BlockController> destroyedBlocks;
        Singleton<MapController>.Instance.DigBlock(ref destroyedBlock, out ib, out go, out blockControllers, out destroyedBlocks, Direction.Undefined, true, true, sourceIsGeneration);
        destroyedBlock.gameObject.SetActive(false);
        if (sourceIsGeneration)
            AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.DROP_STONE, 1);
        SetToDropState();
    }

    
    /// <summary>
    /// Called from outside to start the fall. A stone that is not generated is counted for the
    /// achievement at once. A generated one is counted in Drop, and only after a block was found.
    /// </summary>
    public void ShakeAndDrop(bool sourceIsGeneration) {
        rigidbody2D.WakeUp();
        this.sourceIsGeneration = sourceIsGeneration;
        if (!sourceIsGeneration)
        {
            AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.DROP_STONE, 1);
        }
        StartCoroutine(ShakeCoroutine());
    }

    

    void OnCollisionEnter2D(Collision2D coll)
    {
        var player = coll.gameObject.GetComponent<PlayerController>();
        if (player != null)
        {
            // Health changes only when the stone's centre is more than 0.4 units above the
            // player's centre and BuffController allows stone damage.
            if (transform.position.y > coll.gameObject.transform.position.y + 0.4f && Singleton<BuffController>.Instance.CanDamageByStoneAndTnt()) {
                // The amount is (|vy²/g| + stone radius + player radius) × StoneHpDegree. For
                // example, vy = -6 and g = -9.81 give 3.67; with radii 0.5 and 0.4 the base is
                // 4.57.
                Singleton<HealthController>.Instance.AddHealth((Mathf.Abs(rigidbody2D.velocity.y * rigidbody2D.velocity.y / Physics2D.gravity.y) + 
                                                               GetComponent<CircleCollider2D>().radius + 
                                                               player.GetComponent<CircleCollider2D>().radius) * Singleton<PlayerController>.Instance.StoneHpDegree);
            }
        }
        // Reached on every collision, whether or not a player was hit.
        Break();
    }

    /// <summary>
    /// Queues the record for deletion, plays dust, spawns fragments and destroys the object.
    /// OnDestroy then unregisters the stone.
    /// </summary>
    public override void Break()
    {
        Singleton<DBController>.Instance.AddToDeletableList(data);
        Singleton<MapController>.Instance.PlayDustAnim(transform.position);
        Singleton<StonesController>.Instance.CreateStoneParts(transform.position);
        Destroy(gameObject);
    }
}
