/*
 * Awake fills in default achievements when none are set and loads the saved records into a
 * dictionary keyed by guid. OnProgressAdd finds every achievement for the event's condition, makes
 * a record on first use, adds the value, advances the stages and queues the record. Nothing
 * reaches the database until Save, which writes each queued record once and empties the queue, so
 * progress made since the last save exists only in memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Adds achievement progress from OnProgressAdd events and saves it as DBAchievementData records,
/// one per achievement. Each achievement counts one condition through stages of growing targets.
/// </summary>
public class AchievementsController : ExEvent.EventBehaviour {
    [Serializable]
    public class Achievement {
        public string guid;
        public AchievementConditionTypes condition;
        /// <summary>
        /// Progress needed to finish each stage, in increasing order.
        /// </summary>
        public float[] stages;
    }

    public static AchievementsController instance;

    /// <summary>
    /// When the scene sets none, there is one achievement per condition with stages 1, 10, 100.
    /// </summary>
    public Achievement[] achievements;

    /// <summary>
    /// Records by guid: loaded in Awake, added to on first progress and read by GetProgress.
    /// </summary>
    private readonly Dictionary<string, DBAchievementData> records = new Dictionary<string, DBAchievementData>();
    /// <summary>
    /// Records changed since the last Save, each listed once.
    /// </summary>
    private readonly List<DBAchievementData> changed = new List<DBAchievementData>();

    public AchievementsController() {
        instance = this;
    }

    protected override void Awake() {
        base.Awake();
        instance = this;
        // When achievements is null or empty, for example DROP_STONE becomes the guid "DROP_STONE"
        // with stages 1, 10 and 100.
        if (this.achievements == null || this.achievements.Length == 0) {
            this.achievements = ((AchievementConditionTypes[])Enum.GetValues(typeof(AchievementConditionTypes)))
                .Select(c => new Achievement { guid = c.ToString(), condition = c, stages = new[] { 1f, 10f, 100f } })
                .ToArray();
        }
        foreach (DBAchievementData data in Singleton<DBController>.Instance.GetObjects<DBAchievementData>().ToList()) {
            // Records without a guid are skipped, and for a repeated guid the first one read is
            // kept.
            if (data.achievementGuid != null && !this.records.ContainsKey(data.achievementGuid)) {
                this.records.Add(data.achievementGuid, data);
            }
        }
    }

    public DBAchievementData GetProgress(string guid) {
        DBAchievementData data;
        // Returns null when the guid has no record yet.
        this.records.TryGetValue(guid, out data);
        return data;
    }

    [ExEvent.ExEventHandler(typeof(AchievementEvents.OnProgressAdd))]
    public void OnProgressAdd(AchievementEvents.OnProgressAdd e) {
        // Several achievements may share a condition, and each one gets the full value.
        foreach (Achievement achievement in this.achievements.Where(a => a.condition == e.type)) {
            DBAchievementData data = GetProgress(achievement.guid);
            if (data == null) {
                data = new DBAchievementData { achievementGuid = achievement.guid, status = AchievementStageStatus.NotStarted };
                this.records.Add(achievement.guid, data);
            }
            // A completed record takes no more progress and is not queued again.
            if (data.status == AchievementStageStatus.Completed) {
                continue;
            }
            data.progress += e.value;
            data.status = AchievementStageStatus.InProgress;
            // One event may pass several stages: with stages 1, 10, 100, progress 0 plus 12 leaves
            // index 2; a later 90 makes 102 and index 3, which completes it.
            while (data.currentStageIndex < achievement.stages.Length && data.progress >= achievement.stages[data.currentStageIndex]) {
                data.currentStageIndex++;
            }
            if (data.currentStageIndex >= achievement.stages.Length) {
                data.status = AchievementStageStatus.Completed;
            }
            // A record is queued only once between saves, however many events reach it.
            if (!this.changed.Contains(data)) {
                this.changed.Add(data);
            }
        }
    }

    public void Save() {
        foreach (DBAchievementData data in this.changed) {
            Singleton<DBController>.Instance.AddObject(data, false);
        }
        // Clearing after the loop lets the next Save write only what changed since this one.
        this.changed.Clear();
    }
}
