/*
 * Keeps challenge scores that have not yet reached the server, keyed by match id. It persists them
 * through the IEzSaver ReadFromFile/WriteToFile extensions under "ChallengesRecovery". The lazily
 * created singleton loads stored data in its constructor. Every add and every actual delete writes
 * the whole dictionary back.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChallengeRecordsRecovery : IEzSaver
{
    #region singelton
    private static ChallengeRecordsRecovery instance;

    public static ChallengeRecordsRecovery Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new ChallengeRecordsRecovery();
            }
            return instance;
        }
    }

    private ChallengeRecordsRecovery() 
    {
        ReadFromFile();
    }
    #endregion

    private Data data;

    public class Data
    {
        public Dictionary<long, float> UnSubmittedRecords = new Dictionary<long, float>();
    }


    public void AddRecord(long matchId,float score)
    {
        // For a match already present, the higher score is kept: a stored 1200 and a new 900 leave
        // 1200.
        if (!data.UnSubmittedRecords.ContainsKey(matchId))
        {
            data.UnSubmittedRecords.Add(matchId, score);
            SaveToFile();
        }
        else
        {
            data.UnSubmittedRecords[matchId] = Mathf.Max(score, data.UnSubmittedRecords[matchId]);
            SaveToFile();
        }
    }

    public bool IsEmpty()
    {
        return data.UnSubmittedRecords.Count == 0;
    }

    public float GetUnsubmittedRecord(long matchId)
    {
        if (data.UnSubmittedRecords.ContainsKey(matchId))
        {
            return data.UnSubmittedRecords[matchId];
        }
        // -1 means there is no unsubmitted record for this match.
        return -1;
    }

    public void DeleteRecord(long matchId)
    {
        // Deleting an unknown id changes nothing and writes nothing.
        if (data.UnSubmittedRecords.ContainsKey(matchId))
        {
            data.UnSubmittedRecords.Remove(matchId);
            SaveToFile();
        }

    }

    void ReadFromFile()
    {
        data = this.ReadFromFile<Data>("ChallengesRecovery");
    }

    void SaveToFile()
    {
        this.WriteToFile(data, "ChallengesRecovery", false);
    }
}
