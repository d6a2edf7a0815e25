using UnityEngine;

/// <summary>
/// A career car as CarFactory builds it: prefab, body kit, rims, paint, vinyl, names, smoke and
/// shield, and which gunner seats it has.
/// </summary>
[System.Serializable]
public class CareerCarData
{
    public GameObject Prefab;
    public Object PrefabResource;
    public bool OnePiece;
    public bool AttachBodyKit;
    public GameObject BodyKitResource;
    public GameObject Ring;
    public Rigidbody Burned;
    public GameObject ExplosionParticle;
    public bool ModifyMaterial;
    public Material mat;
    public Color color = Color.white;
    public Texture Vinyl;
    public string CarModelName;
    public string CarBrandName;
    public string CarLogoName;
    public GameObject SmokePart;
    public float ShieldValue = 1;
    public bool CharacterFrontRightEnabled = true;
    public bool CharacterRearLeftEnabled = true;
    public bool CharacterRearRightEnabled = true;
}

/// <summary>
/// An enemy car: the player's car description plus its id, AI type, siren, gunners and driving
/// values.
/// </summary>
[System.Serializable]
public class CareerEnemyCarData : CareerCarData
{
    public string ID;
    public EnemyVehichleData.Type type;
    public GameObject Siren;
    public GameObject CharacterFRResource;
    public GameObject CharacterRR_Resource;
    public GameObject CharacterRL_Resource;
    public float MaxSpeed = 140;
    public float Accleration = 3.5f;
    public float BrakeReduceSpeed = 40;
    public bool UseCacheMaterial;
}
