/*
 * One shop row for a purchasable item. Init fills icon, currency, name and description from the
 * item. SetBillingInfo writes the store price and shows the row. Buy attempts the purchase and
 * reports failures through alert windows.
 */
using System.Collections.Generic;
using SmartLocalization;
using ru.telvevex.edudog;
using UnityEngine;
using UnityEngine.UI;
using Game.Purchase.Android;
using VoxelBusters.NativePlugins;

public class DonatWindowElement : MonoBehaviour
{

		public AbstractItem item;
		public Image icon;
		public Image currency;
        public AspectRatioFitter icon_fitter;
        public AspectRatioFitter currency_fitter;
		public Animator animator;
		public Text lbl_name;
		public Text lbl_price;
		public Text lbl_descr;
		public Button elementButtonOpened;
		public float heightInCloseState;
		public float heightInOpenedState;
		public LayoutElement layoutElement;
        public UnlimEnergyBehaviour customUnlimEnergy;
		private bool opened;
        public Sprite crystallSprite;
        public Sprite readSprite;
        private bool wasSounded;
        public float soundYPos;
        public List<GameObject> hideObjects;
        private float lastPos;

        private bool hided;

		public void Init (AbstractItem item)
		{
				this.item = item;
                // The item is stored before returning, so a row with no item, or a custom
                // unlimited-energy row, keeps its prefab content; the custom row can still be
                // matched by storeID in DonatPopup.
                if (item == null || customUnlimEnergy != null)
                {
                    return;
                }
				BuyAbleItem buyAbleParams = item.GetBuyAbleParams ();

				// donat icons
				icon.sprite = item.GetIcon ();
                // Aspect ratio is sprite width over height, so the icon keeps its proportions.
                icon_fitter.aspectRatio = icon.sprite.bounds.size.x / icon.sprite.bounds.size.y;
				// set cost

                if (buyAbleParams.Currency == BuyAbleItem.CurrencyType.Crystal)
                {
                    currency.sprite = crystallSprite;
                    currency_fitter.aspectRatio = currency.sprite.bounds.size.x / currency.sprite.bounds.size.y;
                }
                else
                    if (buyAbleParams.Currency == BuyAbleItem.CurrencyType.Real)
                    {
                    }
                
				// donat name
				lbl_name.text = LanguageManager.Instance.GetTextValue (item.Name);
				// donat description
				lbl_descr.text = string.Format (LanguageManager.Instance.GetTextValue (buyAbleParams.description), (item as CrystalsAsGoods)?.money);
		}

		public void Buy ()
		{
				// some animation replay
				animator.Play (opened ? "BuyOpen" : "BuyClose", 0, 0.0f);
				// try to buy
				try {
						InventoryItemsController.Instance.BuyItem (item);
				} catch (NotEnoughEmptySlotsException) {
						InterfaceController.instance.UniversalAlertWindow.ShowAndInitAsNotSlot ();
						return;
				} catch (NotEnoughMoneyException) {
						if (item.GetBuyAbleParams ().Currency == BuyAbleItem.CurrencyType.Gold) {
								InterfaceController.instance.UniversalAlertWindow.ShowAndInitAsNotGold (item);
						} else {
								InterfaceController.instance.UniversalAlertWindow.ShowAndInitAsNotCrystal ();
						}
						return;
				}
				SoundsController.instance.PlaySound (AudioTypes.BUY);
		}

		public void SetBillingInfo (BillingProduct regProducts)
		{
				// Price and currency symbol are joined with a space, and the row is activated.
				this.lbl_price.text = regProducts.Price.ToString () + " " + regProducts.CurrencySymbol;
				gameObject.SetActive (true);
		}
}
