/*
 * Keeps a reusable pool of bowl objects and delays their animation. SpawnBowl reuses the first
 * inactive bowl or creates one, freezes its Animator and adds a BowlEntry with a BowlTimer
 * countdown. Update counts each entry down, then starts the "Bowl" state and drops the entry, so
 * the entries list links the two methods.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class BowlSpawner : MonoBehaviour 
{
	public static BowlSpawner instance;

	public GameObject bowlPrefab;
	List<GameObject> bowls = new List<GameObject>();
	List<BowlEntry> entries = new List<BowlEntry>();

	public float BowlTimer = 10f;

	private BowlEntry currentLookBowlEntry;

	void Awake()
	{
		instance = this;
	}

	public void SpawnBowl(Vector3 pos)
	{
		// The pool only grows: a new bowl is made only when every existing one is active.
		var bowl = bowls.FirstOrDefault(o => !o.activeSelf);
		Animator anim = null;
		if (bowl == null)
		{
			bowl = InstanceBowl();
			bowl.transform.SetParent(transform);
			anim = bowl.GetComponent<Animator>();
			entries.Add(new BowlEntry() { animator = anim, timer = BowlTimer });
			bowls.Add(bowl);
		}
		else
		{
			anim = bowl.GetComponent<Animator>();
			entries.Add(new BowlEntry() { animator = anim, timer = BowlTimer });
		}
		bowl.SetActive(true);
		anim.speed = 0f;
		// Resets the first entry holding this animator to the full BowlTimer.
		entries.FirstOrDefault(entry => entry.animator == anim).timer = BowlTimer;

		var trans = bowl.transform;

		const float y = 0.66830003f;
		const float x = 0.01555f;

		// The caller's y is replaced by a fixed height; only x is kept, nudged by a constant.
		pos.y = y;
		pos.x += x;

		trans.position = pos;
		var scale = bowl.transform.localScale;
		// Taking Abs before the sign stops a reused bowl from flipping twice: a bowl at -1
		// respawned while the dog is unflipped gets 1.
		scale.x = Mathf.Abs(scale.x) * ((DogBehaviour.instance.dogAnimator.FlippedNow()) ? -1 : 1);
		trans.localScale = scale;
		trans.gameObject.SetActive(true);
	}
	private void Update()
	{
		if (!entries.Any()) return;
		bool needRemove = false;
		for (var i = 0; i < entries.Count; i++)
		{
			currentLookBowlEntry = entries[i];
			if (currentLookBowlEntry.timer > 0)
			{
				currentLookBowlEntry.timer -= Time.deltaTime;
				if (currentLookBowlEntry.timer <= 0f)
				{
					currentLookBowlEntry.animator.Play("Bowl");
					currentLookBowlEntry.animator.Update(Time.deltaTime); // Пересчитать анимацию вручную
					currentLookBowlEntry.animator.speed = 1;
					needRemove = true;
				}
			}
		}

		if (needRemove)
		{
			// Removal waits until after the loop so the list is not changed while it is being
			// indexed.
			entries.RemoveAll(entry => entry.timer <= 0f);
		}
	}

	private GameObject InstanceBowl()
	{
		return Instantiate(bowlPrefab);
	}
}

public class BowlEntry
{
	public float timer;
	public Animator animator;
}
