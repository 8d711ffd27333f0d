/*
 * Shop window with three modes, donat, energy and action, which share one Spine skeleton and swap
 * content panels and title. Awake fills each element with its item and asks BillingController for
 * store data. That data arrives through FillBillingProducts and also supplies action prices. Show
 * goes through the base window flow. ForceShow plays the opening directly and clears aswindows,
 * which makes OnHide and pause handling skip the base behavior. While a purchase runs,
 * BillingController's event shows a screen blocker and the activity indicator.
 */
using System;
using UnityEngine;
using Spine.Unity;
using System.Linq;
using ru.telvevex.edudog;
using SmartLocalization;
using UnityEngine.UI;
using Game.Purchase.Android;
using VoxelBusters.NativePlugins;

public class DonatPopup : AbstractWindow<DonatPopup>
{

		public SkeletonAnimation animation;
		public Animator closeButton;
		public DonatWindowElement[] elements;
		public AbstractItem[] items;
		public GameObject energyContent;
		public GameObject donatContent;
		public GameObject actionContent;
		public Text title;
		public Text actionCrystalsCount;
		public Text actionPrice;
        public Image actionWear;
		public GameObject actionWearPanel;
        public GameObject actionEnergyPanel;
		public GameObject screenBlocker;
		BillingProduct[] billingProducts;
		public GameObject[] donatAvailable;
		public GameObject[] donatNotAvailable;
		public GameObject[] donatNotEnabled;

		public RollAwardScreen awardScreen;

        public Sprite crystalSprite;

        private ActionBehaviour action;

		/// <summary>
		/// True when shown through the window flow; false after ForceShow.
		/// </summary>
		private bool aswindows = true;

		void Awake ()
		{
				// Returns when already the instance, so ShowAsAction can call Awake again without
				// refilling elements; elements needs at least as many entries as items.
				if (Instance == this) {
						return;
				} else {
						Instance = this;
				}
				for (int i = 0; i < items.Length; ++i) {
						elements [i].Init (items [i]);
				}
				// donat billing init
				BillingController.instance.FillDonatSettings (this);
		}

		public override void OnEnable ()
		{
				base.OnEnable ();
				BillingController.OnChangePurchaisenowProperty += OnChangePurchaisenowProperty;
		}

		/// <summary>
		/// Also clears any purchase blocker and activity indicator left on screen.
		/// </summary>
		public override void OnDisable ()
		{
				base.OnDisable ();
				BillingController.OnChangePurchaisenowProperty -= OnChangePurchaisenowProperty;
				screenBlocker.SetActive (false);
				Handheld.StopActivityIndicator ();
		}

		private void OnChangePurchaisenowProperty (bool b)
		{
				screenBlocker.SetActive (b);
				if (b) {
						Handheld.StartActivityIndicator ();
				} else {
						Handheld.StopActivityIndicator ();
				}
		}

		protected override void ContinueShow ()
		{
				aswindows = true;
				// Restarts In_big from time zero and applies it at once, so the first visible
				// frame shows the opening pose.
				if (animation.state != null) {
						animation.state.ClearTrack (0);
						animation.state.SetAnimation (0, "In_big", false);
						animation.state.GetCurrent (0).TrackTime = 0;
						animation.state.Update (0);
				}
				gameObject.SetActive (true);
				InitADSlot ();
		}
	

		protected override void OnForceClose ()
		{
				animation.Initialize (true);
				animation.state.SetAnimation (0, "In_big", false);
				animation.state.GetCurrent (0).TrackTime = 0;
				animation.state.Update (0);
				animation.Initialize (true);
				base.OnForceClose ();
		}
	    
		public override void Hide ()
		{
            
				// Ignored while In_big or Out_big is still running; otherwise Out_big plays and
				// Disable deactivates the window one second later.
				if (animation.AnimationName != null) {
						if (animation.AnimationName.Equals ("In_big") || animation.AnimationName.Equals ("Out_big")) {
								if (!animation.state.GetCurrent (0).IsComplete) {
										return;
								}
						}
				}
				base.Hide ();
				closeButton.Play ("Out");
				animation.state.ClearTrack (0);
				animation.state.SetAnimation (0, "Out_big", false);
				Invoke ("Disable", 1f);
		}

		private void SetMode (DonatType type)
		{
				// Exactly one content panel is active for the chosen mode; an unknown mode throws.
				energyContent.SetActive (type == DonatType.ENERGY);
				donatContent.SetActive (type == DonatType.DONAT);
				actionContent.SetActive (type == DonatType.ACTION);
				switch (type) {
				case DonatType.DONAT:
						title.text = LanguageManager.Instance.GetTextValue ("UI.Donat.Title");
						break;
				case DonatType.ENERGY:
						title.text = LanguageManager.Instance.GetTextValue ("UI.Donat.TitleEnergy");
						break;
				case DonatType.ACTION:
						title.text = LanguageManager.Instance.GetTextValue ("UI.Donat.Action");
						break;
				default:
						throw new ArgumentOutOfRangeException ("type", type, null);
				}
		}

		public override void OnHide ()
		{
				// In forced mode the base hide callback is skipped.
				if (!aswindows) {
						return;
				}
				base.OnHide ();
		}

		void Disable ()
		{
				OnHide ();
				gameObject.SetActive (false);
		}

		public void ForceShow (DonatType type)
		{
				SetMode (type);
				ContinueShow ();
				if (openSound != AudioTypes.NONE) {
						SoundsController.instance.PlaySoundUI (openSound);
				}
				// Cleared after ContinueShow, which sets it back to true.
				aswindows = false;
		}

		public override void OnApplicationPause (bool val)
		{
				// Acts only when the app pauses and no purchase is in progress; in forced mode the
				// window is just deactivated.
				if (!val) {
						return;
				}
				if (BillingController.PurchaseNow) {
						return;
				}
				if (aswindows) {
						base.OnApplicationPause (val);
				} else {
						gameObject.SetActive (false);
				}
		}

		public void FillBillingProducts (VoxelBusters.NativePlugins.BillingProduct[] regProductsList)
		{
				DonatWindowElement elementToFill = null;
				// A null or empty list keeps the earlier products. Each product fills the first
				// element whose item storeID matches its identifier; unmatched products are
				// ignored.
				if (regProductsList == null || regProductsList.Length == 0) {
						return;
				}
				billingProducts = regProductsList;
				for (int i = 0; i < regProductsList.Length; ++i) {
						elementToFill = elements.FirstOrDefault (element => element.item != null && element.item.storeID.Equals (regProductsList [i].ProductIdentifier));
						if (elementToFill != null) {
								elementToFill.SetBillingInfo (regProductsList [i]);
						}
				}
		}

		public static void FinishBuy (string storeID)
		{
				// A storeID that matches a donat item completes that item's purchase; any other is
				// passed to ActionsController as an action purchase.
				var donatItem = InventoryItemsController.Instance.GetDonatItems ().FirstOrDefault (item => item.storeID.Equals (storeID));
				if (donatItem != null) {
						donatItem.FinishBuy ();
				} else {
						ActionsController.Instance.OnBuy (storeID);
				}
		}

		public void InitADSlot ()
		{
				// Available and not-available objects are toggled by whether the donat ad can be
				// shown; not-enabled ones are always hidden.
				bool includeAd = CrystalController.Instance.CanShowDonatAD ();
				for (int i = 0; i < donatAvailable.Length; ++i) {
						donatAvailable [i].SetActive (includeAd);
				}
				for (int i = 0; i < donatNotAvailable.Length; ++i) {
						donatNotAvailable [i].SetActive (!includeAd);
				}
				for (int i = 0; i < donatNotEnabled.Length; ++i) {
						donatNotEnabled [i].SetActive (false);
				}
		}

		public void ShowAsEnergy ()
		{
				ForceShow (DonatType.ENERGY);
		}

		public void ShowAsAction (ActionBehaviour action)
		{
				
            this.action = action;
            Awake ();
            Show ();
            // Show switches to the donat mode, so the action mode must be set after it.
            SetMode (DonatType.ACTION);
            if (action.isEnergy)
            {
                actionWearPanel.SetActive(false);
                actionEnergyPanel.SetActive(true);
            }
            else
            {
                actionWearPanel.SetActive(true);
                actionEnergyPanel.SetActive(false);
                actionWear.sprite = ActionsController.Instance.GetWearForAction().icon;
                actionWear.GetComponent<AspectRatioFitter>().aspectRatio = actionWear.sprite.bounds.size.x / actionWear.sprite.bounds.size.y;
            }
            actionCrystalsCount.text = action.crystalsCount.ToString();
            // Shows 0$ unless products are loaded and one matches the action's storeID; in that
            // case price and currency symbol are joined.
            actionPrice.text = "0$";
            if (billingProducts == null)
                return;
            VoxelBusters.NativePlugins.BillingProduct product = billingProducts.FirstOrDefault(billingProduct => billingProduct.ProductIdentifier == action.storeID);
            if (product == null)
                return;
            actionPrice.text = product.Price + string.Empty + product.CurrencySymbol;
            
		}

		public void Show (DonatType type)
		{
				SetMode (type);
				Show ();
		}

		public override void Show ()
		{
				SetMode (DonatType.DONAT);
				base.Show ();
		}

		public void BuyAction ()
		{
				// Buying is ignored while Out_big is still playing.
				if (animation.AnimationName == "Out_big" && !animation.state.GetCurrent (0).IsComplete) {
						return;
				}
				BillingController.instance.BuyItem (action.storeID);
		}
}
