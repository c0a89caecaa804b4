/*
 * Runs on the server only and spawns loot and enemies over the network. Each frame it copies
 * GameLogic's enable flag and pauses spawning while no players are registered. It drops a random
 * loot prefab at lootSpawn each time the networked score reaches a new multiple of lootSpawnMark.
 * On a SpawnDelay timer it spawns an enemy at a random spawn point, choosing the kind by
 * score-scaled odds and raising its maxHealth by score/10. Start must run before Update, because
 * Update reads gameLogic.
 */
using System;
using Unity.Netcode;
using UnityEngine;

public class SpawnsManager : NetworkBehaviour
{
    [SerializeField] private Transform[] spawnsList;
    [SerializeField] private Transform lootSpawn;
    [SerializeField] private GameObject[] lootList;
    [SerializeField] private GameObject enemy;
    [SerializeField] private GameObject bigEnemy;
    [SerializeField] private GameObject smallEnemy;
    [SerializeField] private GameObject rangedEnemy;

    [SerializeField] private float SpawnDelay = 3;

    public int lootSpawnMark;

    private float TimeSinceSpawn;
    private float NextSpawn;

    private bool enable;

    public bool debugSpawn;
    public bool disableSpawn;

    private int lastLoot;

    private GameLogic gameLogic;


    // Start is called before the first frame update
    void Start()
    {
        gameLogic = GameObject.Find("GameLogic").GetComponent<GameLogic>();
        enable = gameLogic.enable;
        NextSpawn = UnityEngine.Random.Range(3f, 10f);
    }

    // Update is called once per frame
    void Update()
    {
        // Clients leave here, so only the server instantiates objects and calls
        // NetworkObject.Spawn.
        if(!IsServer) {
            return;
        }

        enable = gameLogic.enable;

        // PlayerLogic.Start fills playerList, so spawning stays paused until at least one player
        // has registered.
        if(gameLogic.playerList.Count == 0) {
            disableSpawn = true;
        }
        else {
            disableSpawn = false;
        }

        if(!enable) {
            return;
        }

        if(disableSpawn) {
            return;
        }
        if(debugSpawn) {
            return;
        }
        // lootSpawnMark must be nonzero, because integer modulo by zero throws. With a mark of 10,
        // score 20 > lastLoot 10 spawns loot once, and lastLoot blocks repeats while the score
        // stays at 20. Score 0 never qualifies, since 0 > 0 is false.
        if (gameLogic.score.Value % lootSpawnMark == 0 && gameLogic.score.Value > lastLoot)
        {
            lastLoot = gameLogic.score.Value;
            GameObject LootObject = Instantiate(
                original: lootList[UnityEngine.Random.Range(0, lootList.Length) ],
                position: lootSpawn.position,
                rotation: new Quaternion(0f, 0f, 0f, 0f));
            LootObject.GetComponent<NetworkObject>().Spawn(false);
        }

        TimeSinceSpawn += Time.deltaTime;
        if (TimeSinceSpawn > NextSpawn)
        {
            // The timer restarts before any enemy is chosen, so every branch below begins a fresh
            // wait.
            TimeSinceSpawn = 0;

            int index = UnityEngine.Random.Range(0, spawnsList.Length);

            // The integer Range gives 0–99. Score 250 gives 25, so 26 of 100 rolls pass. From
            // score 990 upward, every roll passes.
            if (UnityEngine.Random.Range (0, 100) <= gameLogic.score.Value/10f)
            {
                // The float roll is about even, splitting passes roughly half and half between big
                // and small enemies.
                if (UnityEngine.Random.Range(0f, 2f) <= 1)
                {
                    GameObject EnemyObject = Instantiate(original: bigEnemy, position: spawnsList[index].position, rotation: spawnsList[index].rotation);
                    // Integer division sets the bonus, so score 57 adds 5 to maxHealth. It is
                    // written before Spawn so that it is in place when the object is spawned.
                    EnemyObject.GetComponent<Damagable>().maxHealth = EnemyObject.GetComponent<Damagable>().maxHealth + gameLogic.score.Value / 10;
                    EnemyObject.GetComponent<NetworkObject>().Spawn(false);
                    return;
                }
                else
                {
                    GameObject EnemyObject = Instantiate(original: smallEnemy, position: spawnsList[index].position, rotation: spawnsList[index].rotation);
                    EnemyObject.GetComponent<Damagable>().maxHealth = EnemyObject.GetComponent<Damagable>().maxHealth + gameLogic.score.Value / 10;
                    EnemyObject.GetComponent<NetworkObject>().Spawn(false);
                    return;
                }
            }

            // 11 of the 100 integer outcomes (0–10) choose the ranged enemy. All other outcomes
            // spawn the basic enemy.
            if(UnityEngine.Random.Range(0, 100) <= 10) {
                GameObject EnemyObject = Instantiate(original: rangedEnemy, position: spawnsList[index].position, rotation: spawnsList[index].rotation);
                    EnemyObject.GetComponent<Damagable>().maxHealth = EnemyObject.GetComponent<Damagable>().maxHealth + gameLogic.score.Value / 10;
                    EnemyObject.GetComponent<NetworkObject>().Spawn(false);
                return;
            }
            else 
            {
                GameObject EnemyObject = Instantiate(original: enemy, position: spawnsList[index].position, rotation: spawnsList[index].rotation);
                EnemyObject.GetComponent<Damagable>().maxHealth = EnemyObject.GetComponent<Damagable>().maxHealth + gameLogic.score.Value / 10;
                EnemyObject.GetComponent<NetworkObject>().Spawn(false);
                return;
            }
        }
        else {
            // While the timer runs, the threshold is set to SpawnDelay. The gap between spawns is
            // therefore SpawnDelay seconds of accumulated deltaTime.
            NextSpawn = SpawnDelay;
        }
    }
}
