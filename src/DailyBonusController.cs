/*
 * Runs a bonus chest that can be claimed once per UTC day. Start loads the stored item record and
 * the last claim time, destroys the chest if it can't be opened today, and otherwise moves it to a
 * random x. Open queues the items, and ChangeIcon then starts OpenCoroutine to throw them out one
 * per second. OnGetBonus instead grants the item straight from the window. Both paths stamp the
 * claim time and set needSave, so Save writes it; GetItem and GetItemCount both read Item1Data.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ru.telvevex.edudog;
using SeventyOneSquared;


public class DailyBonusController : MonoBehaviour
{
		/// <summary>
		/// Set in Start; DailyBonusWindow reaches the controller through it.
		/// </summary>
		public static DailyBonusController instance;
		public Vector2[] coordinates;
		public AudioSource source;
		/// <summary>
		/// Rolled bonus record: StringValue holds the item GUID and IntValue the count; null until
		/// loaded or rolled.
		/// </summary>
		DBParametrData Item1Data;
		DBParametrData data;
		bool needSave;

		public float onAppItemsPosition;
		public Animation animator;
		public PDUnity particles;

		bool canOpenToday = true;
		bool openingNow;
		public string item1;
		public SpriteRenderer sr;
		public SpriteRenderer srShadow;
		public Sprite spriteOpened;
		public bool openAnim;

		/// <summary>
		/// Items still to be thrown, plus counts for the countable ones in the same order;
		/// OpenIteration dequeues a count only for a countable item, which keeps the two queues
		/// aligned.
		/// </summary>
		Queue<AbstractItem> throwableItems = new Queue<AbstractItem> ();
		Queue<int> countItems = new Queue<int> ();

		public int[] GoldCountByLevel;

		/// <summary>
		/// On pause mid-opening, jumps the chest animation to its end and throws every remaining
		/// item at once with no force. It then restarts OpenCoroutine, which goes straight to the
		/// fade because openingNow is now false.
		/// </summary>
		public void OnApplicationPause ()
		{
				if (openingNow) {
						openingNow = false;
						StopAllCoroutines ();
						if (animator.isPlaying) {
								animator ["ChestOpenSingle"].time = animator ["ChestOpenSingle"].length;
						}
						while (throwableItems.Any()) {
								OpenIteration (Vector2.zero);
						}
						StartCoroutine ("OpenCoroutine");
				}
		}

		public void Open ()
		{
				AchievementEvents.OnProgressAdd.Call (AchievementConditionTypes.GET_DAILY_BONUS, 1);
				instance.CheckAndMaybeGenerateBonus ();
				animator.Play ();
				// A countable item is thrown once and carries the whole count; any other item is
				// queued count times, so a count of 3 throws three copies.
				if (GetItem ().countableItem) {
						throwableItems.Enqueue (GetItem ());
						countItems.Enqueue (GetItemCount ());
				} else {
						for (int i = 0; i < GetItemCount (); i++) {
								throwableItems.Enqueue (GetItem ());
						}
				}
				// Only a record whose OID is not -1 is queued for deletion; clearing Item1Data
				// means a fresh roll on the next check.
				if (Item1Data.OID != -1) {
						DBController.Instance.AddToDeletableList (Item1Data);
				}
				Item1Data = null;
				if (data == null) {
						data = new DBParametrData ((int)SystemParams.LastDailyBonusTime);
				}
				data.DateTimeValue = DateTime.UtcNow;
				needSave = true;
				// Throwing continues only if something was queued, and canOpenToday makes
				// CanGetBonus false for the rest of the session.
				openingNow = throwableItems.Any ();
				canOpenToday = false;
		}
		//Открыть коробку
		IEnumerator OpenCoroutine ()
		{
				// Throws one item per second until the queue is empty. Then the chest fades out
				// over about one second and is switched off.
				while (true) {
						if (!openingNow) {
								break;
						}
						OpenIteration (new Vector2 (0, 200));
						source.Play ();
						yield return new WaitForSeconds (1f);
						openingNow = throwableItems.Any ();
				}
				//coroutines for fade sprite
				var time = 3f;
				var t = 0f;
				var srColor = sr.color;
				while (t <= time) {
						srColor.a = Mathf.Lerp (1, 0, t);
						sr.color = srColor;
						srShadow.color = srColor;
						t += Time.deltaTime;
						yield return null;
				}
				// Switched off rather than destroyed, so DBController still saves today's time.
				gameObject.SetActive (false);
		}

		void OpenIteration (Vector2 force)
		{
				particles.gameObject.SetActive (true);
				particles.transform.position = sr.transform.position + new Vector3 (0, 0.251f);

				particles.Running = true;
				particles.reset ();

				var item = throwableItems.Dequeue ().InstanteAndThrowItem (particles.transform.position, force);
				if (item.useableItem != null && item.useableItem.countableItem) {
						item.SetCount (countItems.Dequeue ());
						item.EnableText ();
				}
		}

		public void ChangeIcon ()
		{
				sr.sprite = spriteOpened;
				StartCoroutine ("OpenCoroutine");
		}

		void Start ()
		{
				instance = this;
				Load ();
				// The chest is removed at once when today's bonus is gone; otherwise its particles
				// stay hidden until the first throw.
				if (!CanGetBonus ()) {
						Destroy (gameObject);
				} else {
						if (data == null) {
								transform.position = new Vector3 (
									GenerateXPos (),
									transform.position.y
								);
						} else {
								transform.position = new Vector3 (
									GenerateXPos (),
									transform.position.y
								);
						}
						particles.gameObject.SetActive (false);
				}
		}

		public void Save ()
		{
				// Item1Data is written only while a bonus is still claimable, so an opened chest's
				// item is not kept; the claim time is written whenever needSave is set.
				if (needSave) {
						if (CanGetBonus ()) {
								//save data
								if (Item1Data != null) {
										DBController.Instance.AddObject (Item1Data, false);
								}
						}
						DBController.Instance.AddObject (data, false);
				}
		}

		public void Load ()
		{
				Item1Data = DBController.Instance.GetParamData ((int)SystemParams.DailyBonus_Item1);
				data = DBController.Instance.GetParamData ((int)SystemParams.LastDailyBonusTime);
		}

		public void OnGetBonus ()
		{
				// Grants the item directly, without the throw sequence, then stamps the claim time
				// and hides the chest.
				GetItem ().OnGetByRoll (GetItemCount (), true);
				DBController.Instance.AddToDeletableList (Item1Data);
				if (data == null) {
						data = new DBParametrData ((int)SystemParams.LastDailyBonusTime);
				}
				data.DateTimeValue = DateTime.UtcNow;
				needSave = true;
				gameObject.SetActive (false);
		}

		void Update ()
		{
				// openAnim acts as a one-shot trigger: it is cleared before playing, so ChestOpen
				// starts once per set.
				if (openAnim) {
						openAnim = false;
						animator.Play ("ChestOpen");
				}
		}
		//Кажется это показывает, что создается новая коробка
		public void CheckAndMaybeGenerateBonus ()
		{
				// Rolls only when no record exists, so repeated calls keep the same bonus. For
				// Gold the count comes from GoldCountByLevel at the dog's current level, so that
				// array needs an entry for every level.
				if (Item1Data == null) {
						needSave = true;
						var items = new List<int> {
								0
						};
						for (int i = 0; i < 1; i++) {
								var index = items [UnityEngine.Random.Range (0, items.Count)];
								var itemData = new DBParametrData (i == 0 ? (int)SystemParams.DailyBonus_Item1 : (int)SystemParams.DailyBonus_Item2);
// === Gold
								if (index == (int)BonusItemsEnum.Gold) {
										itemData.StringValue = InventoryItemsController.Instance.GoldAsGood.GuidForObject.ItemGUIDString;
										itemData.IntValue = GoldCountByLevel [UpgradeBehaviour.GetCurrentLevelOfDog ()];
										items.Remove (index);
								}

								if (i == 0) {
										Item1Data = itemData;
								}
						}
				}
		}

		public AbstractItem GetItem ()
		{
				//HACK
				if (!string.IsNullOrEmpty (item1)) {
						Item1Data.StringValue = item1;
				}
				DBParametrData itemData = Item1Data;
				// The GUID is matched against the crystal good first, then against item prefabs;
				// if neither matches, gold is returned.
				if (InventoryItemsController.Instance.crystalAsGood.ItemGUIDString == itemData.StringValue) {
						return InventoryItemsController.Instance.crystalAsGood.useableItem;
				} else {
						var item = InventoryItemsController.Instance.GetItemPrefab (itemData.StringValue);
						if (item != null) {
								return item;
						} else
								return InventoryItemsController.Instance.GoldAsGood.useableItem;
				}
		}

		float GenerateXPos ()
		{
				// Each coordinate is a min and max x pair. The pair containing the dog is removed
				// from coordinates permanently, and a random x is drawn from a random remaining
				// pair. For example, with (0,5) and (10,15) and the dog at 3, the result lies in
				// [10,15].
				Vector2 lastOne = Vector2.zero;
				foreach (var coor in coordinates) {
						if (DogBehaviour.instance.transform.position.x >= coor.x) {
								if (DogBehaviour.instance.transform.position.x <= coor.y) {
										lastOne = coor;
								}
						}
				}
				if (coordinates.Contains (lastOne)) {
						var tempList = coordinates.ToList ();
						tempList.Remove (lastOne);
						coordinates = tempList.ToArray ();
				}
				var value = coordinates [UnityEngine.Random.Range (0, coordinates.Length)];
				return UnityEngine.Random.Range (value.x, value.y);
		}

		public int GetItemCount ()
		{
				return Item1Data.IntValue;
		}

		public bool CanGetBonus ()
		{
				// Parsed as (data == null || last claim before today's UTC date) ? canOpenToday :
				// false, so a claim earlier the same UTC day gives false.
				return data == null
				|| data.DateTimeValue.Date < System.DateTime.UtcNow.Date ? canOpenToday : false;
		}
}
