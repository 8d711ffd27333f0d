/*
 * Tracks portal parts in three collections: spawned world items (createdParts), GUID strings of
 * carried parts (partsInBag) and GUID strings of parts placed on the portal (collectedParts).
 * CollectPart moves a picked-up item into the bag. OnTrigger starts a coroutine that moves each
 * bagged part onto the portal, shows its ground object and plays effects. Load restores the lists
 * from the first DBDataPortal record, and Save writes back only the collected and bagged GUIDs.
 * PartsOnGround and partsPrefabs are matched by index, and EnablePortalEffect switches to the
 * full-portal visuals once every part is placed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.FSM;
using UnityEngine;
using Random = UnityEngine.Random;

public class PortalController : MonoBehaviour, ISaveObjectOnPause
{
    public static PortalController instance;
	public List<ItemBehaviour> partsPrefabs;
	public GameObject[] PartsOnGround;
    public GameObject notFullPortalPlace;

    private List<string> collectedParts;
   	private List<ItemBehaviour> createdParts;
	private List<string> partsInBag;
	public new Animation animation;
	public ParticleSystem startParticles1;
	public ParticleSystem startParticles2;
	public GameObject[] fullPortalEffects;
	public PortalCloudBehaviour portalCloudBehaviour;

    private bool settingOnGroundNow = false;

	public Animation sticker;

    Coroutine coroutine;

    public GameObject fullPortalSprite;

    public OnGroundCharacterController man;

    public void CollectPart(ItemBehaviour part)
	{
		// From here on the part is tracked by its GUID string, and its world instance is dropped
		// from createdParts.
		partsInBag.Add(part.ItemGUIDString);
		createdParts.Remove(part);
	}

    public bool IsHavePartsInBag()
    {
	    return partsInBag.Any();
    }

    public void OnTrigger()
	{
		// settingOnGroundNow blocks a second placement coroutine while one is running.
		if (partsInBag.Any() && !settingOnGroundNow)
			coroutine = StartCoroutine(SetOnGroundPartsCoroutine());
	}

	public void SetPartsForce()
	{
		// Unlike OnTrigger, this starts the coroutine without checking the bag or the running
		// flag.
		StartCoroutine(SetOnGroundPartsCoroutine());
	}

	private IEnumerator SetOnGroundPartsCoroutine()
	{
        // showFirstPartComics is true only while no part has been placed yet.
        bool showFirstPartComics = !collectedParts.Any();

		settingOnGroundNow = true;
        bool comicsIsShowed = false;
        // The first-placement comics is shown only when the "comics_3" PlayerPrefs key is absent,
        // and it is flagged with SetPortalPart.
        if (showFirstPartComics && !PlayerPrefs.HasKey("comics_3"))
        {
            comicsIsShowed = true;
            ComicsController.instance.ShowComics(2);
			UniversalComics comics = ComicsController.instance.comics as UniversalComics;
            if (comics != null)
            {
                comics.SetPortalPart = true;
            }
        }

		if (comicsIsShowed)
		{
			// Once that comics is shown, every coroutine on this component stops and no part is
			// placed in this pass.
			StopAllCoroutines();
			yield break;
		}

        while (partsInBag.Any())
		{
		    if (IngameTutorial.instance != null) IngameTutorial.instance.FinishPortalTutorial();
            
			// Parts are placed in bag order, first in first out, each moving from partsInBag to
			// collectedParts.
			var part = partsInBag[0];
			partsInBag.RemoveAt(0);
			collectedParts.Add(part);
			// The ground object is found by the index of the prefab with the same GUID, so
			// PartsOnGround must follow partsPrefabs order and each bagged GUID must match a
			// prefab.
			PartsOnGround[partsPrefabs.FindIndex(behaviour => behaviour.ItemGUIDString.Equals(part))].SetActive(true);
		    SoundsController.instance.PlaySoundSecondary(AudioTypes.PORTAL_DETAIL_PLACE);

		    // Animation, particles, reward sound and the character's "Happy" animation start only
		    // when the animation is idle, so parts placed 0.2 seconds apart usually share one
		    // playback.
		    if (!animation.isPlaying)
			{
				animation.Play("SetPartOfTeleportAnim");
				startParticles1.Clear();
				startParticles2.Clear();
				startParticles1.Play();
				startParticles2.Play();
			    SoundsController.instance.PlaySoundUI(AudioTypes.GET_REWARD);

			    man.anim.AnimationName = "Happy";
            }
			yield return new WaitForSeconds(0.2f);
		}
		settingOnGroundNow = false;
        sticker.gameObject.SetActive(false);

	    yield return new WaitForSeconds(.5f);
	    // The bag is empty by now, so this compares placed parts with ground slots. For example, 3
	    // slots and 3 placed parts show comics 4, unless the full portal sprite is already active.
	    if (collectedParts.Count + partsInBag.Count == PartsOnGround.Length && !fullPortalSprite.activeInHierarchy)
	    {
			ComicsController.instance.ShowComics(4);
		    UniversalComics comics = ComicsController.instance.comics as UniversalComics;
		    if (comics != null)
		    {
		        comics.SetPortalPart = true;
		    }
		}
        // Runs after every completed placement pass, whether or not the completion comics was
        // shown.
        portalCloudBehaviour.OnSetParts();
    }

	public void EnablePortalEffect()
	{
		// The early return makes repeated calls do nothing once the full portal is showing.
		if (fullPortalSprite.activeInHierarchy)
            return;
		partsPrefabs.ForEach(behaviour => behaviour.gameObject.SetActive(false));
		foreach (var effect in fullPortalEffects)
			effect.SetActive(true);
        fullPortalSprite.SetActive(true);
        notFullPortalPlace.SetActive(false);
    }

	public void CreatePart(string guid)
	{
		// Load uses this to recreate saved world parts; the copy gets no position or parent here.
		var prefab = partsPrefabs.FirstOrDefault(behaviour => behaviour.ItemGUIDString.Equals(guid));
		GameObject newPart = Instantiate(prefab.gameObject);
		if (newPart != null)
			createdParts.Add(newPart.GetComponent<ItemBehaviour>());
	}

	public GameObject CreateNextPart(Vector2 pos)
	{
		// The next part is the prefab at index placed plus carried. For example, 2 placed and 1
		// carried spawns partsPrefabs[3], so parts appear in prefab order.
		return SpawnFreeItem(partsPrefabs[collectedParts.Count + partsInBag.Count].gameObject, pos).gameObject;
	}

	void Awake()
	{
		instance = this;
		// Load runs in Awake so the lists exist before any other method reads them.
		Load();
    }

    public void NewSave()
    {
        Save();
    }

    public void Load()
    {
        SaveController saveController = Singleton<SaveController>.Instance;

        var setting = Singleton<DBController>.Instance.GetObjects<DBDataPortal>().FirstOrDefault();

        // Without a saved record, every list starts empty and every ground part is hidden.
        if (setting == null)
		{
			createdParts = new List<ItemBehaviour>();
			collectedParts = new List<string>();
			partsInBag = new List<string>();
		    PartsOnGround.ToList().ForEach(o => o.SetActive(false));
		}
		else
		{
		    createdParts = new List<ItemBehaviour>();
		    if (setting.CREATED_PARTS_PARAM_ID != null)   {
		        // Each saved created GUID is respawned through CreatePart, which adds it back to
		        // createdParts.
		        setting.CREATED_PARTS_PARAM_ID.ToList().ForEach(CreatePart);
		    }
		    else
		    {
		        createdParts = new List<ItemBehaviour>();
		    }
		    if (setting.COLLECTED_PARTS_PARAM_ID != null)
		    {
		        collectedParts = setting.COLLECTED_PARTS_PARAM_ID.ToList();
		    }
		    else
		    {
		        collectedParts = new List<string>();
		    }

            if (!collectedParts.Any())
			{
			    PartsOnGround.ToList().ForEach(o => o.SetActive(false));
			}
			else
			{
				// A ground object is shown when the GUID of the prefab at the same index is in
				// collectedParts.
				for (var index = 0; index < PartsOnGround.Length; index++)
					PartsOnGround[index].gameObject.SetActive(collectedParts.Contains(partsPrefabs[index].ItemGUIDString));
			}
		    if (setting.PARTS_IN_BAG_PARAM_ID != null)
		    {
		        partsInBag = setting.PARTS_IN_BAG_PARAM_ID.ToList();
		    }
		    else
		    {
		        partsInBag = new List<string>();
		    }

            // The sticker is shown whenever carried parts are restored.
            if (partsInBag.Any())
			{
				EnableSticker();
			}
		}
		// The full portal is enabled when nothing is carried and the placed count equals the
		// prefab count.
		if (!partsInBag.Any() && collectedParts.Count == partsPrefabs.Count)
			EnablePortalEffect();
	}

	private ItemBehaviour SpawnFreeItem(GameObject prefab, Vector2 position)
	{
		if (prefab == null)
		{
			Debug.LogWarning("Prefab not found.");
			return null;
		}
        GameObject partObject = Instantiate(prefab);
        partObject.transform.position = position;
        // Spawned parts are parented under ItemsInField, marked as not contained and tracked in
        // createdParts.
        partObject.transform.parent = Singleton<ItemsController>.Instance.ItemsInField;
        ItemBehaviour item = partObject.GetComponent<ItemBehaviour>();
		item.IsContainded = false;
		createdParts.Add(item);
		partObject.SetActive(true);
		return item;
	}

	public void Save()
	{
        var setting = Singleton<DBController>.Instance.GetObjects<DBDataPortal>().FirstOrDefault();
        // The existing record is reused when present; otherwise a new one is created.
        if (setting == null)
            setting = new DBDataPortal();

        if (null == collectedParts)
			collectedParts = new List<string>();

		if (null == partsInBag)
			partsInBag = new List<string>();

        setting.COLLECTED_PARTS_PARAM_ID = collectedParts.ToArray();
        setting.PARTS_IN_BAG_PARAM_ID = partsInBag.ToArray();

        Singleton<DBController>.Instance.AddObject(setting, false);
	}

	public void EnableSticker()
	{
		sticker.gameObject.SetActive(true);
		// Sample applies the sticker animation's current pose immediately.
		sticker.Sample();
	}

	public bool PartWasDigged()
	{
		// True once any part has been dug up, whether carried or placed.
		return partsInBag.Any() || collectedParts.Any();
	}

	public bool AllPartsCollected()
	{
		return collectedParts.Count == partsPrefabs.Count;
	}
}
