/*
 * Start caches the tagged player and enemies in static fields and deactivates them. GarageButton,
 * NextRound and this button call SetObjectsActivation(true) to reactivate them before loading
 * another scene. The static fields hold the objects found by the most recent Start.
 */
using UnityEngine;
public class RestartButton : MonoBehaviour
{
    private static GameObject Player;
    private static GameObject[] enemies;
    private void Start()
    {
        Player = GameObject.FindWithTag("Player");
        // FindGameObjectsWithTag returns only active objects, so enemies that are already inactive
        // are not cached.
        enemies = GameObject.FindGameObjectsWithTag("Enemy");
        SetObjectsActivation(false);
    }
    /// <summary>
    /// Expects Player to be set by a Start. EnemyShot and ChacacterSpine children are destroyed
    /// with their whole GameObjects, TargetFinder ones only as components; DestroyImmediate removes
    /// them before the call returns.
    /// </summary>
    public static void ClearCharactersForPlayer()
    {
        EnemyShot[] shots = Player.GetComponentsInChildren<EnemyShot>();
        for (int i = 0; shots != null && i < shots.Length; i++)
        {
            GameObject.DestroyImmediate(shots[i].gameObject);
        }
        ChacacterSpine[] Characters = Player.GetComponentsInChildren<ChacacterSpine>();
        for (int i = 0; Characters != null && i < Characters.Length; i++)
        {
            GameObject.DestroyImmediate(Characters[i].gameObject);
        }
        TargetFinder[] targetFinders = Player.GetComponentsInChildren<TargetFinder>();
        for (int i = 0; targetFinders != null && i < targetFinders.Length; i++)
        {
            GameObject.DestroyImmediate(targetFinders[i]);
        }
    }
    public static void SetObjectsActivation(bool state)
    {
        if (Player != null)
        {
            Player.SetActive(state);
            ClearCharactersForPlayer();
        }
        for (int i = 0; enemies != null && i < enemies.Length; i++)
        {
            enemies[i].SetActive(state);
        }

    }
    private void OnClick()
    {
        SetObjectsActivation(true);
        LevelChange.LoadLevelAsync("TestLevel", true);
    }
}
