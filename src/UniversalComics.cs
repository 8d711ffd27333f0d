/*
 * StartComics activates the comic, silences world sounds and runs one coroutine that steps through
 * the images. FinishComics undoes this, resets the time scale and hands cleanup to
 * ComicsController. The images, the tapped flag, FadeEnumerator and PlaySound come from
 * AbstractComics.
 */
using System.Collections;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts {
    /// <summary>
    /// A comic that shows its images one by one, each with its caption, and waits for a tap after
    /// each. With SetPortalPart it places the bagged portal parts when it ends, or shows the full
    /// portal once every part is placed.
    /// </summary>
    public class UniversalComics : AbstractComics {
        public Text subText;
        /// <summary>
        /// Caption keys by image index; images past the end of this array show no caption.
        /// </summary>
        public string[] textKeys = new string[0];

        /// <summary>
        /// Set before the comic runs so that portal parts are placed when it ends; cleared once
        /// used.
        /// </summary>
        public bool SetPortalPart { get; set; }

        /// <summary>
        /// White with zero alpha, so fades change only transparency.
        /// </summary>
        private readonly Color minAlpha = new Color(1, 1, 1, 0);
        private readonly Color maxAlpha = new Color(1, 1, 1, 1);

        public override void StartComics() {
            gameObject.SetActive(true);
            SoundsController.instance.EnableComicsSnapshot(true);
            StartCoroutine(this.ComicsEnumerator());
        }

        private IEnumerator ComicsEnumerator() {
            for (int i = 0; i < this.images.Length; i++) {
                // Each image fades in alone, from fully transparent to opaque.
                ComicsImageEntry[] entries = {
                    new ComicsImageEntry { image = this.images[i], min = this.minAlpha, max = this.maxAlpha }
                };
                yield return FadeEnumerator(entries, true);
                if (this.subText != null) {
                    // With three images and two keys, the third image hides the caption.
                    this.subText.gameObject.SetActive(i < this.textKeys.Length);
                    if (i < this.textKeys.Length) {
                        this.subText.text = LanguageManager.Instance.GetTextValue(this.textKeys[i]);
                    }
                }
                // The sound index follows the image index.
                PlaySound(i);
                // Polls the tapped flag once per frame until it is true.
                while (!this.tapped) {
                    yield return null;
                }
                if (this.subText != null) {
                    this.subText.gameObject.SetActive(false);
                }
                yield return FadeEnumerator(entries, false);
            }
            // Runs after the last image has faded out.
            FinishComics();
        }

        public override void FinishComics() {
            // Puts the time scale back to 1, whatever it was during the comic.
            Time.timeScale = 1;
            SoundsController.instance.EnableComicsSnapshot(false);
            gameObject.SetActive(false);
            ComicsController.instance.DestroyCurrentComics();
            if (this.SetPortalPart && PortalController.instance != null) {
                // Cleared first, so a later comic does not place the parts again.
                this.SetPortalPart = false;
                // The portal effect starts only when every part is collected; the parts are placed
                // in both cases.
                if (PortalController.instance.AllPartsCollected()) {
                    PortalController.instance.EnablePortalEffect();
                }
                PortalController.instance.SetPartsForce();
            }
        }

        /// <summary>
        /// Always reports enabled.
        /// </summary>
        public override bool IsEnable() {
            return true;
        }
    }
}
