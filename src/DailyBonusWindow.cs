/*
 * Popup that shows the daily bonus item and count and lets the player claim it. ContinueShow makes
 * sure a bonus has been rolled before Init reads the icon and count, then plays the Spine "In"
 * animation. GetBonus hands the claim to DailyBonusController and plays "Out". When "Out"
 * completes, the window deactivates and OnHide runs.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using ru.telvevex.edudog;



public class DailyBonusWindow : AbstractWindow<DailyBonusWindow>
{
		public SkeletonAnimation animation;
		public Animation okButtonAnimation;
		public string[] disableSlots;
		public Animator item1Animator;
		public Animator item2Animator;
		public Image item1;
		public Text item1Count;
		public PanelAnchorer anchorer;
		public Image bgImage;

		void Start ()
		{
				// When the "Out" animation completes, the window is deactivated and the hide callback
				// runs (a one-shot with nothing after it raises no End in Spine 3.5+).
				animation.state.Complete += state => {
						if (state.Animation.Name == "Out") {
								gameObject.SetActive (false);
								this.OnHide ();
						}
				};
		}

		public void Hide ()
		{
				base.Hide ();
				animation.state.SetAnimation (0, "Out", false);
				okButtonAnimation.Play ("Out");
		}

		protected override void ContinueShow ()
		{
				// The skeleton is initialized on first show, when its state doesn't exist yet.
				if (animation.state == null) {
						animation.Initialize (true);
				}
				foreach (var s in disableSlots) {
						var a = animation.skeleton.FindSlot (s);
				}
				DailyBonusController.instance.CheckAndMaybeGenerateBonus ();
				Init ();
				gameObject.SetActive (true);
				animation.state.SetAnimation (0, "In", false);
				okButtonAnimation.Play ("In");
				// Advancing the state and skeleton once applies the first In pose this frame.
				// Forcing a canvas update gives the anchorer current layout before it runs.
				animation.state.Update (Time.deltaTime);
				animation.Update ();
				Canvas.ForceUpdateCanvases ();
				anchorer.Update ();
				bgImage.rectTransform.sizeDelta = new Vector2 (640f, 1136f);
		}

		private void Init ()
		{
				var item = DailyBonusController.instance.GetItem ();
				this.item1.sprite = item.GetIcon ();
				// Aspect ratio is sprite width over height; bounds of 2 by 1 units give 2.
				this.item1.GetComponent<AspectRatioFitter> ().aspectRatio = this.item1.sprite.bounds.size.x / this.item1.sprite.bounds.size.y;
				item1Count.text = DailyBonusController.instance.GetItemCount ().ToString ();
		}

		public void Disable ()
		{
				Debug.Log ("Disable");
				gameObject.SetActive (false);
				okButtonAnimation.gameObject.SetActive (false);
		}

		public void GetBonus ()
		{
				DailyBonusController.instance.OnGetBonus ();
				Hide ();
		}
}
