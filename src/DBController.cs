/*
 * Stores game state in a Siaqodb database owned by a singleton component, which the _db property
 * opens lazily through DBInit. Gameplay code queues removed blocks, changed blocks and objects to
 * delete in three pending lists. Save, run inside one transaction by the AutoSave coroutine, and
 * SaveOnExit, run synchronously when the app pauses, group the queued blocks into 4 by 5 chunk
 * records, store those chunks, delete the queued objects and then call each game controller's own
 * save. SaveFull calls the controllers' saves without touching the lists, then writes a marker
 * parameter that DBInit checks. The autoSavingNow flag keeps a pause-time save from running while
 * a coroutine save is under way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;
using Sqo;
using Sqo.Exceptions;
using Sqo.Transactions;
using UnityEngine.UI;

public class DBController : Singleton<DBController>
{
    /// <summary>
    /// When true, DBInit drops every stored type each time the database is opened.
    /// </summary>
    public bool ClearOnStart;
    /// <summary>
    /// Holds the opened database and stays null until DBInit runs; most members reach it through
    /// _db, but DropDB, GetAllObjects, Save and SaveOnExit read this field directly.
    /// </summary>
    public Siaqodb db;
    /// <summary>
    /// The first read opens the database through DBInit, so callers need no separate initialisation
    /// step.
    /// </summary>
    private Siaqodb _db
    {
        get
        {
            if (db == null)
                DBInit();
            return db;
        }
    }

    /// <summary>
    /// Set while AutoSave or SaveFull is writing and cleared at the end of Save, SaveFull and
    /// SaveOnExit; OnApplicationPause skips SaveOnExit while it is true.
    /// </summary>
    public bool autoSavingNow;
    /// <summary>
    /// Reset to zero when a save starts and raised by one for each non-null object passed to
    /// AddObject.
    /// </summary>
    public int addCount;

    private bool registerAddObject = false;
    public Text debugTest;

    private void Start()
    {
        Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
        // Replaces the singleton's Instance with this component.
        Instance = this;

        // Invoke looks up the method named DBStatistic on this component and calls it one second
        // later.
        Invoke("DBStatistic", 1);
    }

    private void DBInit()
    {
        var dataPath = Application.dataPath.Substring(0, Application.dataPath.Length - 6) + "DB";
        dataPath = Application.persistentDataPath;

        SiaqodbConfigurator.SetLicense("YOUR_SIAQODB_LICENSE_KEY");

        db = new Siaqodb(dataPath, 26214400);

        // Drops everything when ClearOnStart is set, or when a data.mdb file exists but holds no
        // parameter 2100, which SaveFull writes as its last database write. GetParamData goes
        // through _db, already assigned on the line above, so DBInit is not re-entered.
        if (ClearOnStart || (GetParamData(2100) == null && System.IO.File.Exists(Application.persistentDataPath + "/data.mdb")))
        {
            DropDB();
        }
    }

	/// <summary>
	/// A chunk spans 4 block columns and 5 block rows, so each ChunkData holds 20 cells.
	/// </summary>
	public const int CHUNK_SIDE_SIZEX = 4;
	public const int CHUNK_SIDE_SIZEY = 5;

	public void StartAutoSave()
	{
		StartCoroutine ("AutoSave");
	}

	/// <summary>
	/// Saves every ten seconds. Each pass runs the whole non-full Save before the next wait begins.
	/// </summary>
	IEnumerator AutoSave()
	{
		float waitPause = 10;
		while(true)
		{
			yield return new WaitForSeconds(waitPause);
			// While the dog is digging, the save is put off and the state is checked again every
			// second instead of every ten.
			if (DogBehaviour.instance.state == MovementState.Dig) {
				waitPause = 1;
				continue;
			}
			autoSavingNow = true;
			// Yielding the Save enumerator makes Unity run it as a nested coroutine, so this loop
			// resumes only after that save has finished.
			yield return Save (false);
			waitPause = 10;
		}
	}

    public void OnApplicationQuit()
    {
        // Reads the field rather than _db, because _db would open the database just to close it.
        if (db != null)
            db.Close();
    }

    public void Flush()
    {
        _db.Flush();
    }

    public int GetObjectsCount<T>() where T : DBDataAbstract
    {
        return _db.Query<T>().Where(data => data.level == LevelController.currentLevel).Count();
    }

    public bool GetObjectsAny<T>() where T : DBDataAbstract
    {
        return _db.Query<T>().Any(data => data.level == LevelController.currentLevel);
    }

    /// <summary>
    /// These three queries keep only records stamped with LevelController.currentLevel, so objects
    /// of other levels stay hidden from callers.
    /// </summary>
    public ISqoQuery<T> GetObjects<T>() where T : DBDataAbstract
    {
        return _db.Query<T>().Where(data => data.level == LevelController.currentLevel);
    }

    /// <summary>
    /// Returns 0 for null input without storing anything.
    /// </summary>
    public int AddObject<T>(T data, bool category = false)
    {
        if (data == null)
            return 0;
        // While a transaction is open, the write joins it, so it is committed or rolled back
        // together with the rest of that save.
        if (currentTransaction != null)
        {
            _db.StoreObject(data, currentTransaction);
        }
        else
            _db.StoreObject(data);
        addCount++;
        // Returns the OID the database holds for the stored object.
        return _db.GetOID(data);
    }

    public void DeleteObject(object obj)
    {
        try
        {
            // A failing delete is logged and swallowed, so callers cannot tell whether it
            // happened.
            _db.Delete(obj);
        }
        catch (Exception ex)
        {
            Debug.LogError("Object was deleted " + obj + " " + ex.StackTrace);
        }
    }

    /// <summary>
    /// Drops ten stored types, including the parameter records, so marker 2100 is removed too. Any
    /// failure is logged and the remaining drops are skipped.
    /// </summary>
    public void DropDB(bool fromPausePanel = false)
    {
        try
        {
            // Clears every PlayerPrefs key, not only keys written by this class.
            PlayerPrefs.DeleteAll();
            db.DropType<ChunkData>();
            db.DropType<DBDataEnemy>();
            db.DropType<DBDateItem>();
            db.DropType<DBDataStone>();
            db.DropType<DBDataBox>();
            db.DropType<DBDataKey>();
            db.DropType<DBDataPortal>();
            db.DropType<DBParametrData>();
            db.DropType<DBDataUseableItem>();
            db.DropType<DBAchievementData>();
            db.Flush();
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    /// <summary>
    /// Unlike GetObjects, this returns records of every level.
    /// </summary>
    public ISqoQuery<T> GetAllObjects<T>() where T : DBDataAbstract
    {
        return db.Query<T>();
    }

    /// <summary>
    /// Pending changes collected during play. A save consumes them and removes those it wrote.
    /// </summary>
    public List<Vector2D> deleteBlocksInNext = new List<Vector2D>();
    /// <summary>
    /// Saves skip entries whose OID is 0 or -1, then empty this whole list.
    /// </summary>
    public List<DBDataAbstract> deleteObjectsInNext = new List<DBDataAbstract>();
    /// <summary>
    /// AddToChangeList keeps at most one entry per position.
    /// </summary>
    public List<Vector2> changeBlocksInNext = new List<Vector2>();

    public void AddToDeletableList(Vector2D v)
    {
        // Duplicates and null are accepted here; the save loops skip null entries.
        deleteBlocksInNext.Add(v);
    }

    public void AddToDeletableList(DBDataAbstract v)
    {
		Debug.LogWarning ("AddToDeletableList " + v + " ");
		if (v == null)
			return;
        deleteObjectsInNext.Add(v);
    }

    public void AddToChangeList(Vector2 v)
    {
        // Compares x and y exactly, so a position that is already queued is not added twice.
        if (changeBlocksInNext.Any(d => d.x == v.x && d.y == v.y))
            return;

        changeBlocksInNext.Add(v);
    }

	/// <summary>
	/// Runs each controller's save in a fixed order, then flushes and starts AutoSave. Last, it
	/// stores parameter 2100, which DBInit looks for. The pending block and object lists are not
	/// consumed here.
	/// </summary>
	public IEnumerator<int> SaveFull()
	{
		addCount =0;
		autoSavingNow=true;
		int exceptionCount = 0;

		// The yielded values rise from 90 to 95 between steps, and the caller reads them as the
		// enumerator's Current.
		yield return 90;

		float oldTimescale = Time.timeScale;
		Singleton<ItemsController>.Instance.SaveFull();
		yield return 91;
        Singleton<BagController>.Instance.Save();
		yield return 91;
        Singleton<CollectionController>.Instance.Save(true);
		yield return 91;
		Singleton<MoneyController>.Instance.Save();

		yield return 91;
		Singleton<CrystalController>.Instance.Save();
		RollController.instance.NewSave();

		yield return 92;
        Singleton<FoodController>.Instance.Save();

		yield return 92;
        Singleton<DeathContoller>.Instance.NewSave();

		yield return 92;
        Singleton<EnergyController>.Instance.Save();

		yield return 93;
        Singleton<HealthController>.Instance.Save();
		
		yield return 93;
        Singleton<SleepController>.Instance.Save();

		yield return 94;
		EnemiesController.Instance.NewSave (true);

		yield return 94;
        Singleton<UseableItemController>.Instance.Save();
		
		yield return 95;
        Singleton<StonesController>.Instance.Save(true);

		yield return 95;
        Singleton<ChestController>.Instance.Save();
		
		yield return 95;
        Singleton<InventoryItemsController>.Instance.Save(true);

        PortalController.instance.Save();

        AchievementsController.instance.Save();
        if (DailyBonusController.instance != null)
            DailyBonusController.instance.Save();

        Singleton<FrameTutorialController>.Instance.Save();

        Singleton<ActionsController>.Instance.Save();

        yield return 95;
        Time.timeScale = oldTimescale;

        // Flushes every write above before StartAutoSave schedules the first periodic save ten
        // seconds later.
        _db.Flush();

        Singleton<DBController>.Instance.StartAutoSave();
        LoadingScreen.loadedMap = true;
        yield return 95;
        Singleton<AdminWallController>.Instance.SpawnWalls();
        Singleton<MapController>.Instance.UpdateTopCollidersInfo();

		CellPathfind.Instance.Init ();

		// Parameter 2100 is written after everything else; a database file without it is dropped
		// by DBInit.
		AddObject<DBParametrData> (new DBParametrData (2100));
		autoSavingNow=false;
	}

    /// <summary>
    /// With full false, it opens a transaction, writes queued block changes into their chunks,
    /// deletes queued objects and runs each controller's save. Between steps it yields single
    /// frames, then commits.
    /// </summary>
    public IEnumerator Save(bool full)
    {
        if (currentTransaction != null)
        {
            // A transaction still open from an earlier save or from StartTransaction is rolled
            // back and the application is asked to quit; Application.Quit does not stop this
            // coroutine, which carries on below.
            currentTransaction.Rollback();
            Application.Quit();
        }

		if (!full)
			currentTransaction = db.BeginTransaction();

		if (!full) {
			addCount =0;

            if (!full)
            {
                registerAddObject = true;
            }

            int exceptionCount = 0;
            float oldTimescale = Time.timeScale;

            if(full)
            {
                Time.timeScale = 0;
                Singleton<Map>.Instance.FixSaveOnDig();
            }

            if (!full)
            {
                var chunksToSave = new List<ChunkData>();
                int deleteBlocksCount = deleteBlocksInNext.Count;
                if (deleteBlocksInNext.Any())
                {
                    foreach (Vector2D v in deleteBlocksInNext)
                    {
                        if (v == null)
                            continue;
                        // Block rows are stored negated, and chunkY is then made non-negative. For
                        // v (9, -7), y becomes 7, so chunkX is 9/4 = 2 and chunkY is 7/5 = 1.
                        var x = v.x;
                        var y = -v.y;
                        var chunkX = x;
                        var chunkY = y;
                        if (chunkY <= 0)
                            chunkY = -chunkY;

                        chunkX = chunkX / CHUNK_SIDE_SIZEX;
                        chunkY = chunkY / CHUNK_SIDE_SIZEY;
                        ChunkData chunk = null;

                        // Reuses a chunk already gathered in this save, so several blocks in one
                        // chunk change one object and that chunk is stored once.
                        if (chunksToSave.Any(data => data.x == chunkX && data.y == chunkY))
                            chunk = chunksToSave.FirstOrDefault(data => data.x == chunkX && data.y == chunkY);

                        // Otherwise loads the current level's chunk from the database; GetChunk
                        // repeats the same index math on x and y.
                        if (chunk == null)
                            chunk = GetChunk(x, y);

                        if (!chunksToSave.Contains(chunk))
                            chunksToSave.Add(chunk);

                        var bc = Singleton<MapController>.Instance.getBC(v.x, v.y, v.y > 0);
                        // Writes the empty block's data into the matching cell of the chunk.
                        AddBlockToChunk((bc as EmptyBlockController).Element, chunk);
                    }
                }

                // Yields one frame between phases, so the save spreads over several frames.
                yield return null;

                // Counted before the loop so that only these entries are removed later; entries
                // added during later yields stay queued.
                int changeBlocksCount = changeBlocksInNext.Count;
                foreach (Vector2 v in changeBlocksInNext)
                {
                    var bc = Singleton<MapController>.Instance.getBC(v);
                    // Top door blocks take their data from a TopBlockController, other changed
                    // blocks from an EmptyBlockController; both go into their chunk the same way.
                    if (bc.IsTopDoor)
                    {
                        var x = (int)v.x;
                        var y = (int)-v.y;
                        var chunkX = x;
                        var chunkY = y;
                        if (chunkY <= 0)
                            chunkY = -chunkY;

                        chunkX = chunkX / CHUNK_SIDE_SIZEX;
                        chunkY = chunkY / CHUNK_SIDE_SIZEY;
                        ChunkData chunk = null;

                        if (chunksToSave.Any(data => data.x == chunkX && data.y == chunkY))
                            chunk = chunksToSave.FirstOrDefault(data => data.x == chunkX && data.y == chunkY);

                        if (chunk == null)
                            chunk = GetChunk((int) v.x, (int) -v.y);

                        if (!chunksToSave.Contains(chunk))
                            chunksToSave.Add(chunk);

                        DBDataEmptyBLock block = (bc as TopBlockController).Element;
                        AddBlockToChunk(block, chunk);
                    }
                    else
                    {
                        var x = (int) v.x;
                        var y = (int)-v.y;
                        var chunkX = x;
                        var chunkY = y;
                        if (chunkY <= 0)
                            chunkY = -chunkY;

                        chunkX = chunkX / CHUNK_SIDE_SIZEX;
                        chunkY = chunkY / CHUNK_SIDE_SIZEY;
                        ChunkData chunk = null;

                        if (chunksToSave.Any(data => data.x == chunkX && data.y == chunkY))
                            chunk = chunksToSave.FirstOrDefault(data => data.x == chunkX && data.y == chunkY);

                        if (chunk == null)
                            chunk = GetChunk((int) v.x, (int) -v.y);

                        if (!chunksToSave.Contains(chunk))
                            chunksToSave.Add(chunk);

                        var block = (bc as EmptyBlockController).Element;
                        AddBlockToChunk(block, chunk);
                    }
                }
                yield return null;
                int count = 0;
                foreach (var data in chunksToSave)
                {
                    count++;
				    db.StoreObject (data, currentTransaction);
				    // Yields after every fourth chunk: with 10 chunks it pauses after the 4th and
				    // the 8th.
				    if(count %4==0)
					    yield return null;
                }

                foreach (DBDataAbstract d in deleteObjectsInNext)
                {
				    try{
                    // Objects whose OID is 0 or -1 are skipped. A failing delete is logged and the
                    // loop moves on to the next object.
                    if (d.OID != 0 && d.OID != -1)
                    {
                            db.Delete (d, currentTransaction);
                        }
                    } catch (SiaqodbException e)
                    {
					    Debug.LogException(e);
                    }
                }

                // Entries queued while this save yielded stay for the next one.
                deleteBlocksInNext.RemoveRange(0, deleteBlocksCount);
                // No yield falls between the delete loop and this line, so every object cleared
                // here was processed above.
                deleteObjectsInNext.Clear();
                changeBlocksInNext.RemoveRange(0, changeBlocksCount);

                yield return null;
            }

		    if (full)
		    {
			    Singleton<ItemsController>.Instance.SaveFull();
		    }
		    else
		    {
			    Singleton<ItemsController>.Instance.Save(false);
		    }

		    yield return null;
            Singleton<BagController>.Instance.Save();

		    yield return null;

            Singleton<CollectionController>.Instance.Save();

            Singleton<MoneyController>.Instance.Save();

            Singleton<CrystalController>.Instance.Save();

            RollController.instance.NewSave();

		    yield return null;

            Singleton<FoodController>.Instance.Save();

            Singleton<DeathContoller>.Instance.NewSave();

            yield return null;

            Singleton<EnergyController>.Instance.Save();

            Singleton<HealthController>.Instance.Save();

            Singleton<SleepController>.Instance.Save();

            yield return null;

            EnemiesController.Instance.NewSave(false);

            yield return null;

            Singleton<UseableItemController>.Instance.Save();

            Singleton<StonesController>.Instance.Save(full);

            yield return null;

            Singleton<ChestController>.Instance.Save();

            yield return null;

            Singleton<InventoryItemsController>.Instance.Save(full);

            PortalController.instance.Save();

            Singleton<PlayerController>.Instance.NewSave();
		    Singleton<ScareController>.Instance.Save();
		    Singleton<LightController>.Instance.Save();
            Singleton<WearController>.Instance.Save();

            AchievementsController.instance.Save();

            Singleton<MapController>.Instance.SaveDino();

            Singleton<ActionsController>.Instance.Save();

            if (DailyBonusController.instance != null)
                DailyBonusController.instance.Save();

		    Singleton<FrameTutorialController>.Instance.Save();

		    if (full)
		    {
			    Time.timeScale = oldTimescale;
		    }
		    yield return null;

		    // Commits every write made since BeginTransaction and clears the field, so later
		    // AddObject calls store directly.
		    currentTransaction.Commit ();

		    currentTransaction = null;
		}

		// Reached for either value of full; the flush writes out the committed data.
		autoSavingNow = false;
		db.Flush();
	}

	ITransaction currentTransaction;

	/// <summary>
	/// Does the same work as a non-full Save, but synchronously and with no transaction, so it
	/// completes within one call from OnApplicationPause.
	/// </summary>
	public void SaveOnExit()
	{
		addCount =0;

		int exceptionCount = 0;
		// Runs before the pending block lists are read.
		Singleton<Map>.Instance.FixSaveOnDig();


		// Groups blocks into chunks with the same index math and reuse as Save, but never yields
		// between steps.
		var chunksToSave = new List<ChunkData>();

		if (deleteBlocksInNext.Any())
		{
			foreach (Vector2D v in deleteBlocksInNext)
			{
				if (v != null)
				{
					var x = v.x;
					var y = -v.y;
					var chunkX = x;
					var chunkY = y;
					if (chunkY <= 0)
						chunkY = -chunkY;

					chunkX = chunkX / CHUNK_SIDE_SIZEX;
					chunkY = chunkY / CHUNK_SIDE_SIZEY;
					ChunkData chunk = null;

					if (chunksToSave.Any(data => data.x == chunkX && data.y == chunkY))
						chunk = chunksToSave.FirstOrDefault(data => data.x == chunkX && data.y == chunkY);

					if (chunk == null)
						chunk = GetChunk(x, y);

					if (!chunksToSave.Contains(chunk))
						chunksToSave.Add(chunk);

					var bc = Singleton<MapController>.Instance.getBC(v.x, v.y, v.y > 0);
					AddBlockToChunk((bc as EmptyBlockController).Element, chunk);
				}
			}
		}

		foreach (Vector2 v in changeBlocksInNext)
		{
			var bc = Singleton<MapController>.Instance.getBC(v);
			if (bc.IsTopDoor)
			{
				var x = (int)v.x;
				var y = (int)-v.y;
				var chunkX = x;
				var chunkY = y;
				if (chunkY <= 0)
					chunkY = -chunkY;

				chunkX = chunkX / CHUNK_SIDE_SIZEX;
				chunkY = chunkY / CHUNK_SIDE_SIZEY;
				ChunkData chunk = null;

				if (chunksToSave.Any(data => data.x == chunkX && data.y == chunkY))
					chunk = chunksToSave.FirstOrDefault(data => data.x == chunkX && data.y == chunkY);

				if (chunk == null)
					chunk = GetChunk((int) v.x, (int) -v.y);

				if (!chunksToSave.Contains(chunk))
					chunksToSave.Add(chunk);

				DBDataEmptyBLock block = (bc as TopBlockController).Element;
				AddBlockToChunk(block, chunk);
			}
			else
			{
				var x = (int) v.x;
				var y = (int)-v.y;
				var chunkX = x;
				var chunkY = y;
				if (chunkY <= 0)
					chunkY = -chunkY;

				chunkX = chunkX / CHUNK_SIDE_SIZEX;
				chunkY = chunkY / CHUNK_SIDE_SIZEY;
				ChunkData chunk = null;

				if (chunksToSave.Any(data => data.x == chunkX && data.y == chunkY))
					chunk = chunksToSave.FirstOrDefault(data => data.x == chunkX && data.y == chunkY);

				if (chunk == null)
					chunk = GetChunk((int) v.x, (int) -v.y);

				if (!chunksToSave.Contains(chunk))
					chunksToSave.Add(chunk);

				var block = (bc as EmptyBlockController).Element;
				AddBlockToChunk(block, chunk);
			}
		}

		int count = 0;
		foreach (var data in chunksToSave)
		{
			count++;
			// Stored directly, outside any transaction.
			db.StoreObject (data);
		}

		foreach (DBDataAbstract d in deleteObjectsInNext)
		{
			try{
				if (d.OID != 0 && d.OID != -1)
				{
					db.Delete (d);
				}
			} catch (SiaqodbException e)
			{
				// Delete failures go to LogOutputHandler and the loop continues with the next
				// object.
				LogOutputHandler.instance.HandleLog(e.Message, e.StackTrace, LogType.Exception);
			}

		}

		// Nothing can be queued while this synchronous method runs, so the lists are cleared
		// completely.
		deleteBlocksInNext.Clear();
		deleteObjectsInNext.Clear();
		changeBlocksInNext.Clear();



			Singleton<ItemsController>.Instance.Save( true);

		Singleton<BagController>.Instance.Save();
		Singleton<CollectionController>.Instance.Save();
		Singleton<MoneyController>.Instance.Save();
		 
		Singleton<CrystalController>.Instance.Save();

		if (RollController.instance != null)
			RollController.instance.NewSave();

   
		Singleton<FoodController>.Instance.Save();
		  
		Singleton<DeathContoller>.Instance.NewSave();
		  
		Singleton<EnergyController>.Instance.Save();
		Singleton<HealthController>.Instance.Save();
		Singleton<SleepController>.Instance.Save();
        EnemiesController.Instance.NewSave(false);
		Singleton<UseableItemController>.Instance.Save();
		Singleton<StonesController>.Instance.Save( false);
 
               
		Singleton<ChestController>.Instance.Save();
		  
		Singleton<InventoryItemsController>.Instance.Save( false);

		PortalController.instance.Save();
	 
		Singleton<PlayerController>.Instance.NewSave();
	 
		Singleton<WearController>.Instance.Save();
                  
		AchievementsController.instance.Save();
 
		PortalController.instance.Save();
	
		Singleton<PlayerController>.Instance.NewSave();
	 
		Singleton<ScareController>.Instance.Save ();
		Singleton<LightController>.Instance.Save();
		Singleton<WearController>.Instance.Save();
		Singleton<FrameTutorialController>.Instance.Save();
		Singleton<MapController>.Instance.SaveDino ();
		Singleton<ActionsController>.Instance.Save ();
		if (DailyBonusController.instance != null)
			DailyBonusController.instance.Save();
 
		_db.Flush();
		// Cleared here even when no autosave was running.
		autoSavingNow = false;
 
	} 

	private void DeleteAndChangeSave()
	{
		 
	}

	/// <summary>
	/// Cells are laid out column by column: index = localX * 5 + localY. A block at PositionX 9 and
	/// PositionY -7 in chunk x 2, y 1 gives (9 - 8) * 5 + (7 - 5) = 7.
	/// </summary>
	private void AddBlockToChunk(DBDataBlock block, ChunkData chunk)
	{
		var y = Mathf.Abs(block.PositionY);

		chunk.cells[(block.PositionX - chunk.x * CHUNK_SIDE_SIZEX) * CHUNK_SIDE_SIZEY + (y - chunk.y * CHUNK_SIDE_SIZEY)] =
			block;
	}

	/// <summary>
	/// Turns a block position into chunk indices. y is made non-negative first, so -7 and 7 both
	/// give row 1, and x 9 gives column 2.
	/// </summary>
	private ChunkData GetChunk(int x, int y)
	{
		if (y <= 0)
			y = -y;

		x = x / CHUNK_SIDE_SIZEX;
		y = y / CHUNK_SIDE_SIZEY;

		// Returns null when no chunk with these indices is stored for the current level.
		return _db.Query<ChunkData>().FirstOrDefault(data => data.x == x && data.y == y && data.level == LevelController.currentLevel);
	}

    
    /// <summary>
    /// Reads an object of type T back from XML text written by SerializeObject.
    /// </summary>
    public static T DeserializeObject<T>(string toDeserialize)
    {
        var xmlSerializer = new XmlSerializer(typeof (T));
        var stringReader = new System.IO.StringReader(toDeserialize);
        // With XmlResolver set to null, the reader fetches no external resources that the XML
        // refers to.
        var readerSettings = new System.Xml.XmlReaderSettings { XmlResolver = null };
        return (T)xmlSerializer.Deserialize(System.Xml.XmlReader.Create(stringReader, readerSettings));
    }

    // parameter is serializable object
    public static string SerializeObject<T>(T toSerialize)
    {
        var xmlSerializer = new XmlSerializer(typeof (T));

        var textWriter = new System.IO.StringWriter();
        xmlSerializer.Serialize(textWriter, toSerialize);
        return textWriter.ToString();
    }

    /// <summary>
    /// Looks up a parameter record by paramid alone, across all levels, and returns null when none
    /// exists.
    /// </summary>
    public DBParametrData GetParamData(int param)
    {
        return
            _db.Query<DBParametrData>()
                .Where(data => data.paramid == param)
                .DefaultIfEmpty(null)
                .First();
    }

    /// <summary>
    /// Chooses between the open transaction and a direct write the same way AddObject does, but
    /// neither counts the write nor returns an OID.
    /// </summary>
    public void UpdateParamData(DBParametrData data)
    {
        if (currentTransaction != null)
        {
            _db.StoreObject(data, currentTransaction);
        }
        else
            _db.StoreObject(data);
    }

    /// <summary>
    /// When the app pauses, it saves synchronously, but only once the map has loaded and only if no
    /// coroutine save is running.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            if(Singleton<MapController>.Instance ==null || !Singleton<MapController>.Instance.IsLoaded)
                return;
            
			if (autoSavingNow == true)
				return;
			else
            	SaveOnExit();
        }
    }

	/// <summary>
	/// Later AddObject and UpdateParamData calls join this transaction until FinishTransaction
	/// commits it.
	/// </summary>
	public void StartTransaction ()
	{
		currentTransaction = _db.BeginTransaction ();
	}

	public void FinishTransaction ()
	{
		// Expects an open transaction from StartTransaction.
		currentTransaction.Commit();
		currentTransaction = null;
	}

	DBParametrData versionData;

	/// <summary>
	/// Reuses the cached record, then the stored parameter 4800, and only then creates a new one,
	/// so the same record object is stored on every call.
	/// </summary>
	public void SaveGameVersion()
	{
		versionData = versionData ?? GetParamData(4800) ?? new DBParametrData(4800);
		string versionText = Application.version.Trim();
		versionText = versionText.Replace(".", string.Empty);
		// Dots are removed before parsing: "1.2.3" becomes 123. Any other non-digit left in the
		// version makes int.Parse throw.
		int version = int.Parse(versionText); 
		versionData.IntValue = version;
		AddObject<DBParametrData>(versionData);
	}
	/// <summary>
	/// Loads parameter 4800 once and caches it. If it is missing, a record holding 0 is stored and
	/// 0 is returned.
	/// </summary>
	public int GetGameVersion()
	{
		if (versionData == null) {
			versionData = GetParamData (4800);
			if (versionData == null) {
				versionData = new DBParametrData (4800);
				versionData.IntValue = 0;
				AddObject<DBParametrData>(versionData);
			}
		}
		return versionData.IntValue;
	}
}

/// <summary>
/// One stored record per chunk and level; x and y are chunk indices, not block coordinates.
/// </summary>
public class ChunkData : DBDataAbstract
{
    [Sqo.Attributes.Index]
    public int x;

    [Sqo.Attributes.Index]
    public int y;


	/// <summary>
	/// Column-major block data: index = localX * CHUNK_SIDE_SIZEY + localY.
	/// </summary>
	public DBDataBlock[] cells;

    public ChunkData()
        : base(LevelController.currentLevel)
    {
		// Each new chunk starts with 20 empty cells and is stamped with the current level through
		// the base constructor.
		cells = new DBDataBlock[DBController.CHUNK_SIDE_SIZEX * DBController.CHUNK_SIDE_SIZEY];
    }
}
