/*
 * Tracks which image-frame tutorials the player has yet to see and opens them in
 * FrameTutorialWindow. Awake loads a persisted parameter record from DBController, seeds the
 * in-game list when no record exists, and shows the first-game sequence if the PlayerPrefs key is
 * missing. TryShowIngameTutorial shows each in-game tutorial only once and removes it from the
 * list held in the record's ObjectValue. Changes only raise the save flag, so Save must be called
 * to write the record back.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FrameTutorialController : Singleton<FrameTutorialController>
{
    /// <summary>
    /// Sprites are loaded from Resources using this folder plus the enum name. For example, MOVE
    /// resolves to FrameTutorial/FrameSprites/MOVE.
    /// </summary>
    private const string LOAD_PATH = "FrameTutorial/FrameSprites/";

    public FrameTutorialWindow window;
    private bool canShowSticker;
    private List<FrameTutorialTypes> availableIngameTutorials = new List<FrameTutorialTypes>();

    private DBParametrData dbParam;
    private bool save;

    public void ShowFirstGameTutorial()
    {
        window.Show(new FrameTutorialTypes[]
        {
            FrameTutorialTypes.MOVE,
            FrameTutorialTypes.PARAMS,
			FrameTutorialTypes.PARAM_FOOD,
			FrameTutorialTypes.PARAM_BAG,
			FrameTutorialTypes.PARAM_ENERGY,
			FrameTutorialTypes.PARAM_FEAR,
			FrameTutorialTypes.PARAM_HEALTH,
        });
    }

    public void ShowFullTutorial()
    {
        // The full tutorial can be opened while paused, so the pause panel is closed first.
        // Passing false marks this as not the first-game run, so closing the window leaves the
        // stored countdown unchanged.
        if (PausePanel.Instance.pauseGO.activeSelf)
        {
            PausePanel.Instance.Close(true);
        }

        window.Show(new FrameTutorialTypes[]
        {
            FrameTutorialTypes.MOVE,
            FrameTutorialTypes.PARAMS,
			FrameTutorialTypes.PARAM_FOOD,
			FrameTutorialTypes.PARAM_BAG,
			FrameTutorialTypes.PARAM_ENERGY,
			FrameTutorialTypes.PARAM_FEAR,
			FrameTutorialTypes.PARAM_HEALTH,
			FrameTutorialTypes.ITEMS,
            FrameTutorialTypes.USEABLE_ITEMS,
            FrameTutorialTypes.PORTAL,
            FrameTutorialTypes.COLLECTIONS,
            FrameTutorialTypes.ENEMIES,
            FrameTutorialTypes.CHEST,
			FrameTutorialTypes.DIG
        }, false);
    }

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
        Load();
        if (CanShowFirstGameTutorial())
        {
            ShowFirstGameTutorial();
        }
    }

    private void Load()
    {
        // When no record exists, a new one is created and only COLLECTIONS, ENEMIES and CHEST are
        // offered as in-game tutorials. The list is placed in the record and flagged so it is
        // written on the next Save.
        dbParam = Singleton<DBController>.Instance.GetParamData(4300);
        if (dbParam == null)
        {
            dbParam = new DBParametrData(4300);
            availableIngameTutorials.Add(FrameTutorialTypes.COLLECTIONS);
            availableIngameTutorials.Add(FrameTutorialTypes.ENEMIES);
            availableIngameTutorials.Add(FrameTutorialTypes.CHEST);
            FillAvailableInfo();
            save = true;
        }
        else
        {
            // IntValue counts down loads on which the sticker may show. After
            // OnHideFirstGameTutorial sets it to 1, the next load sees 1, enables the sticker and
            // lowers it to 0, and later loads leave the sticker off.
            canShowSticker = dbParam.IntValue != 0;
            if (canShowSticker)
            {
                dbParam.IntValue--;
                save = true;
            }

            if (dbParam.ObjectValue != null)
            {
                // The list is the container's own instance, so later Remove calls change the
                // stored data directly. If the record has no ObjectValue, the list stays empty and
                // no in-game tutorial is offered.
                availableIngameTutorials = (dbParam.ObjectValue as AvailableFrameTutorialsContainer).at;
            }
        }
    }

    public void Save()
    {
        if (save)
        {
            // The flag is cleared before writing, so repeated Save calls write at most once per
            // change.
            save = false;

            Singleton<DBController>.Instance.AddObject(dbParam, false);
        }
    }

    public Sprite LoadTutorialFromResources(FrameTutorialTypes frame)
    {
        var path = LOAD_PATH + frame;
        return Resources.Load<Sprite>(path);
    }

    public void UnloadData(Sprite currentFrameData)
    {
        Resources.UnloadAsset(currentFrameData);
    }

    private bool CanShowFirstGameTutorial()
    {
        return !PlayerPrefs.HasKey("GameRun");
    }

    private bool CanShowSticker()
    {
        return canShowSticker || !dbParam.BoolValue;
    }

    /// <summary>
    /// Runs when the first-game tutorial window closes. It sets the countdown to 1 and BoolValue,
    /// then marks the record for saving; the key "GameRun" keeps the window from opening again.
    /// </summary>
    public void OnHideFirstGameTutorial()
    {
        dbParam.IntValue = 1;
        dbParam.BoolValue = true;
        save = true;
        PlayerPrefs.SetInt("GameRun", 1);
        PlayerPrefs.Save();
    }

    public void TryShowIngameTutorial(FrameTutorialTypes type)
    {
        if (availableIngameTutorials.Contains(type))
        {
            // The type is removed after showing, and the updated list is written into the record,
            // so this tutorial never opens again.
            window.Show(type);
            availableIngameTutorials.Remove(type);
            FillAvailableInfo();
            save = true;
        }
    }

    /// <summary>
    /// Points the record's container at the live list, creating the container first if the record
    /// has none.
    /// </summary>
    private void FillAvailableInfo()
    {
        if (dbParam.ObjectValue == null)
        {
            dbParam.ObjectValue = new AvailableFrameTutorialsContainer();
        }

        (dbParam.ObjectValue as AvailableFrameTutorialsContainer).at = availableIngameTutorials;
    }

    public bool CanShowTutorial(FrameTutorialTypes type)
    {
        return availableIngameTutorials.Contains(type);
    }

    public void ShowDigTutorial()
    {
        window.Show(new FrameTutorialTypes[]
        {
            FrameTutorialTypes.DIG,
            FrameTutorialTypes.ITEMS,
            FrameTutorialTypes.USEABLE_ITEMS,
            FrameTutorialTypes.PORTAL
        });
    }
}

[System.Serializable]
public class AvailableFrameTutorialsContainer
{
    [SerializeField]
    public List<FrameTutorialTypes> at;
}
