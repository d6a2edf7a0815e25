/*
 * Serializable settings for one career wave: target statistics, lives, traffic, timing, location,
 * hostage and direction flags, enemy and obstacle setups, and UI hints. CareerJobs indexes an
 * array of these by the current wave index to spawn that wave's enemies.
 */
using UnityEngine;

[System.Serializable]
public class CareerData
{
    public float Dist = -1;
    public int CloseTakes = -1;
    public int ZicZacs = -1 ;
    public float WholeDamage = -1;
    public int Cars = -1 ;
    public int HeliCopters = - 1 ;
    public int Motors = -1;
    public int LifesCount = 3;
    public int TrafficPerTrack = 5;
    public float DesiredTime = 3;
    public string LocationName = "City";
    public bool HostageLevel = false;
    public bool IsToWay = false;
    public EnemyVehichleData[] Enemies;
    public int PlayerCarIndex;
    public GameObject[] GeneratedObjs;
    public ObstacleData[] Obstacles;

    public string KEY_TO_LOCALIZATION;
    /// <summary>
    /// Each obstacle pairs a prefab to instantiate with a distance value, which is 500 unless set.
    /// </summary>
    [System.Serializable]
    public class ObstacleData
    {
        public GameObject ObjToInstance;
        public float DistToInstantiate = 500;
    }

    public bool ZoomOutStart = false;
    public bool CharacterRecommended = false;
    public bool ItemRecommended = false;
}
