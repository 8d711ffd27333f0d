/*
 * Plays the opening comic. A black backdrop fades in, then panels from images fade in one by one,
 * each with a localized caption and a sound, and the coroutine waits for tapped between steps.
 * Each ComicsImageEntry tells FadeEnumerator which image to fade and between which colours. The
 * skip button slides in at the start and out before the last fade. When the comic ends,
 * FinishComics either chains to comic 1 or restores time scale and sound.
 */
using System.Collections;
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fade settings for one image: colours min and max are the fade endpoints, offset is a per-entry
/// value, and needChangeScale defaults to true.
/// </summary>
public class ComicsImageEntry
{
    public Image image;
    public Color min;
    public Color max;
    public float offset;
    public bool needChangeScale = true;
}

public class StartGameComics : AbstractComics {
    public Text subText;

    /// <summary>
    /// White with alpha 0 and alpha 1. Tinting with white keeps the panel's own colours, so only
    /// visibility changes.
    /// </summary>
    private readonly Color minAlpha = new Color(1, 1, 1, 0);

    private readonly Color maxAlpha = new Color(1, 1, 1, 1);
    /// <summary>
    /// Turns on the comic sound snapshot and marks the FIRST_COMICS tutorial finished as soon as
    /// playback starts.
    /// </summary>
    public override void StartComics()
    {
        gameObject.SetActive(true);
        SoundsController.instance.EnableComicsSnapshot(true);
        StartCoroutine(ComicsEnumerator());
        IngameTutorial.FinishTutorial(IngameTutorialTypes.FIRST_COMICS);
    }

    private IEnumerator ComicsEnumerator()
    {
        var entries = new List<ComicsImageEntry>();
        // The backdrop starts fully transparent so its fade to opaque black begins from invisible.
        GetComponent<Image>().color = new Color(0,0,0,0);
        entries.Add(new ComicsImageEntry()
        {
            image = GetComponent<Image>(),
            max = new Color(0,0,0,1),
            min = new Color(0,0,0,0),
            needChangeScale = false
        });
        // Sample applies the first frame of the "In" clip at once, before the next animation
        // update.
        skipButton.clip = skipButton["In"].clip;
        skipButton.Play();
        skipButton.Sample();
        yield return FadeEnumerator(entries.ToArray(), true);
        entries = null;
        ComicsImageEntry[] panelEntries = {
            new ComicsImageEntry {
                image = images[0], 
                max = maxAlpha, 
                min = minAlpha
            }
        };
        yield return FadeEnumerator(panelEntries, true);
        subText.gameObject.SetActive(true);
        subText.text = LanguageManager.Instance.GetTextValue("Comics.1.1");
        PlaySound(0);
        // Checks once per frame until tapped becomes true.
        while (!tapped)
        {
            yield return 0;
        }

        // The caption is hidden and panel 1 faded out before panel 2 appears.
        subText.gameObject.SetActive(false);
        yield return FadeEnumerator(panelEntries, false);
        panelEntries = new[] {
            new ComicsImageEntry {
                image = images[1], 
                max = maxAlpha, 
                min = minAlpha,
            }
        };
        yield return FadeEnumerator(panelEntries, true);
        subText.text = LanguageManager.Instance.GetTextValue("Comics.1.2");
        PlaySound(1);
        subText.gameObject.SetActive(true);
        while (!tapped)
        {
            yield return 0;
        }
        // Panels 2, 3 and 4 stack on top of one another without fading out in between. All three
        // are faded out together further down.
        panelEntries = new[] {
            new ComicsImageEntry {
                image = images[2], 
                max = maxAlpha, 
                min = minAlpha
            }
        };
        yield return FadeEnumerator(panelEntries, true);
        subText.text = LanguageManager.Instance.GetTextValue("Comics.1.3");
        PlaySound(2);
        while (!tapped)
        {
            yield return 0;
        }
        panelEntries = new[] {
            new ComicsImageEntry {
                image = images[3], 
                max = maxAlpha, 
                min = minAlpha
            }
        };
        yield return FadeEnumerator(panelEntries, true);
        subText.text = LanguageManager.Instance.GetTextValue("Comics.1.4");
        PlaySound(3);
        while (!tapped)
        {
            yield return 0;
        }
        panelEntries = new[] {
            new ComicsImageEntry {
                image = images[1], 
                max = maxAlpha, 
                min = minAlpha
                
            }, new ComicsImageEntry {
                image = images[2], 
                max = maxAlpha, 
                min = minAlpha
            }, new ComicsImageEntry {
                image = images[3], 
                max = maxAlpha, 
                min = minAlpha
            }
        };
        subText.gameObject.SetActive(false);
        yield return FadeEnumerator(panelEntries, false);
        // Panels 5 and 6 also stack, and they are faded out together at the end.
        panelEntries = new[] {
            new ComicsImageEntry {
                image = images[4], 
                max = maxAlpha, 
                min = minAlpha
            }
        };
        yield return FadeEnumerator(panelEntries, true);
        subText.text = LanguageManager.Instance.GetTextValue("Comics.1.5");
        PlaySound(4);
        subText.gameObject.SetActive(true);
        while (!tapped)
        {
            yield return 0;
        }
        panelEntries = new[] {
            new ComicsImageEntry {
                image = images[5], 
                max = maxAlpha, 
                min = minAlpha
            }
        };
        yield return FadeEnumerator(panelEntries, true);
        subText.text = LanguageManager.Instance.GetTextValue("Comics.1.6");
        PlaySound(5);
        subText.gameObject.SetActive(true);
        while (!tapped)
        {
            yield return 0;
        }
        skipButton.clip = skipButton["Out"].clip;
        skipButton.Play();
        skipButton.Sample();
        // The backdrop fades out with panels 5 and 6. It is the only entry given a nonzero offset.
        panelEntries = new[] {
            new ComicsImageEntry {
                image = images[4], 
                max = maxAlpha, 
                min = minAlpha
                
            }, new ComicsImageEntry {
                image = images[5], 
                max = maxAlpha, 
                min = minAlpha
            }, new ComicsImageEntry
            {
                image = GetComponent<Image>(),
                max = new Color(0,0,0,1),
                min = new Color(0,0,0,0),
                offset = 0.3f,
                needChangeScale = false
            }
        };
        subText.gameObject.SetActive(false);
        yield return FadeEnumerator(panelEntries, false);
        FinishComics();
    }

    /// <summary>
    /// When collections are complete and comic 2 has not been recorded, it marks comic 1 as seen
    /// and shows comic index 1. It returns before Time.timeScale and the sound snapshot are
    /// restored. Otherwise it restores them, hides and destroys this comic, and saves the comics_1
    /// flag.
    /// </summary>
    public override void FinishComics()
    {
        if (Singleton<CollectionController>.Instance.HaveCollectionsCompleted() && !PlayerPrefs.HasKey("comics_2"))
        {
            gameObject.SetActive(false);
            ComicsController.instance.DestroyCurrentComics();
            PlayerPrefs.SetInt("comics_1", 1);
            PlayerPrefs.Save();
            ComicsController.instance.ShowComics(1);
            return;
        }
        Time.timeScale = 1;
        SoundsController.instance.EnableComicsSnapshot(false);
        gameObject.SetActive(false);
        ComicsController.instance.DestroyCurrentComics();
        PlayerPrefs.SetInt("comics_1", 1);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// This comic is always reported as enabled.
    /// </summary>
    public override bool IsEnable()
    {
        return true;
    }
}
