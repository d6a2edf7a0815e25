/*
 * On Awake, deserializes the JSON string from the inspector into a LeagueTable with Json.NET. C1
 * and C2 are serializable nested data holders, exposed in the inspector through cc1.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

public class Json_Test : MonoBehaviour
{
    public string json;
    [HideInInspector]
    public LeagueTable table;
    public C1 cc1;

    void Awake()
    {
        C1 c1 = new C1();
        c1.name = "salam";
        table = JsonConvert.DeserializeObject<LeagueTable>(json);
    }
}

[Serializable]
public class C1
{
    public string name;
    public C2 c2;
}

[Serializable]
public class C2
{
    public string lastName;
}
