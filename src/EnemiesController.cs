using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Owns the live enemies. A new game takes the enemies placed under this object in the scene;
/// a saved game replaces them with the stored DBDataEnemy records.
/// </summary>
public class EnemiesController : Singleton<EnemiesController> {
    /// <summary>
    /// One prefab for each EnemiesTypes member, in its order.
    /// </summary>
    public EnemyBehaviour[] prefabs;

    private readonly List<AbstractEnemyBehaviour> enemies = new List<AbstractEnemyBehaviour>();

    public List<AbstractEnemyBehaviour> Enemies {
        get { return this.enemies; }
    }

    private void Start() {
        this.Load();
    }

    public void Load() {
        EnemyBehaviour[] placed = this.GetComponentsInChildren<EnemyBehaviour>(true);
        DBController db = Singleton<DBController>.Instance;
        // Parameter 2100 is stored at the end of the first full save: without it this is a new game.
        if (db.GetParamData(2100) == null) {
            foreach (EnemyBehaviour enemy in placed) {
                enemy.data = this.NewData(enemy.type, enemy.transform.position);
                if (enemy.state == EnemyState.Sleep) {
                    enemy.animator.animation.gameObject.SetActive(false);
                }
                this.enemies.Add(enemy);
            }
            return;
        }
        foreach (EnemyBehaviour enemy in placed) {
            Destroy(enemy.gameObject);
        }
        foreach (DBDataEnemy data in db.GetObjects<DBDataEnemy>().ToList()) {
            this.Create(data);
        }
    }

    private DBDataEnemy NewData(EnemiesTypes type, Vector2 position) {
        DBDataEnemy data = new DBDataEnemy();
        data.Type = type;
        data.state = EnemyState.Sleep;
        data.PositionX = data.StartPositionX = position.x;
        data.PositionY = data.StartPositionY = position.y;
        data.health = this.prefabs[(int)type].health;
        return data;
    }

    /// <summary>
    /// An enemy saved mid-action comes back following; a sleeping one stays hidden in the ground.
    /// </summary>
    private void Create(DBDataEnemy data) {
        EnemyBehaviour enemy = Instantiate(this.prefabs[(int)data.Type], this.transform);
        enemy.transform.position = new Vector3(data.PositionX, data.PositionY, enemy.transform.position.z);
        enemy.gameObject.SetActive(true);
        enemy.data = data;
        enemy.health = data.health;
        if (data.state == EnemyState.Sleep) {
            enemy.state = EnemyState.Sleep;
            enemy.animator.animation.gameObject.SetActive(false);
        } else {
            enemy.state = EnemyState.Follow;
            enemy.animator.PlayIdle(enemy.isFlying());
        }
        this.enemies.Add(enemy);
    }

    public void NewSave(bool full) {
        foreach (AbstractEnemyBehaviour enemy in this.enemies) {
            enemy.data.health = enemy.health;
            enemy.Save(full);
        }
    }

    /// <summary>
    /// Removes a dead enemy once; later calls for the same enemy do nothing.
    /// </summary>
    public void OnKillEnemy(AbstractEnemyBehaviour enemy) {
        if (!this.enemies.Remove(enemy)) {
            return;
        }
        Singleton<DBController>.Instance.AddToDeletableList(enemy.data);
        Destroy(enemy.gameObject);
    }

    /// <summary>
    /// Every awake enemy goes back to sleep.
    /// </summary>
    public void OnDogDeath() {
        foreach (AbstractEnemyBehaviour enemy in this.enemies) {
            EnemyBehaviour behaviour = enemy as EnemyBehaviour;
            if (behaviour != null) {
                behaviour.GoToSleep();
            }
        }
    }
}
