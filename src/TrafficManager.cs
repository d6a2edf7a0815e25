/*
 * Pools traffic cars and drops batches of them into free slots on a four-lane road. Awake
 * instantiates the pool far away from the road and queues the indices in CarsToPlace. Each
 * PlaceCars call first returns cars that are behind the camera to that queue. A coroutine then
 * takes up to numberOfCarsPerTracks of them, resets one LineStatus per lane for the given area,
 * and puts each car in a random lane at a free Z. A LineStatus splits its lane into gap intervals
 * and cuts one each time a car is placed.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System.Linq;

public class TrafficManager : MonoBehaviour
{
    [System.Serializable]
    public class TrafficObj
    {
        public GameObject Prefab;
        public bool IsBig;

        /// <summary>
        /// Lets a TrafficObj be passed to Instantiate as its prefab.
        /// </summary>
        public static implicit operator GameObject(TrafficObj obj)
        {
            return obj.Prefab;
        }
    }

    private struct Extent
    {
        private const float MaxCarLenght = 20;
        public float MinZ, MaxZ;
        /// <summary>
        /// A gap counts as usable only if it is longer than 20 units.
        /// </summary>
        public bool IsValid { get { return MaxZ - MinZ > MaxCarLenght; } }
    }

    /// <summary>
    /// Holds the free intervals of one lane: extents[0..filledExtents] are live, and each placement
    /// splits one of them in two.
    /// </summary>
    private class LineStatus
    {
        private const int MaxExtentLenght = 30;
        private bool failedLastTime;
        private int filledExtents;
        private Extent[] extents;
        public LineStatus()
        {
            extents = new Extent[MaxExtentLenght];
        }

        public void Reset(float MinZ,float MaxZ)
        {
            filledExtents = 0;
            extents[0].MinZ = MinZ;
            extents[0].MaxZ = MaxZ;
            failedLastTime = false;
        }

        public bool IsFull { get { return filledExtents == MaxExtentLenght || failedLastTime; } }

        public float GetFreeZ(Bounds carBound)
        {
            // Collects the live intervals that are long enough for a car.
            var ValidIndexes = Enumerable.Range(0, filledExtents + 1).Where(p => extents[p].IsValid);
            int validCount = ValidIndexes.Count();

            // After more than ten placements, fewer than three usable gaps marks the lane full, so
            // FindEmptyPlace drops it after this car.
            if (validCount < 3 && filledExtents > 10)
                failedLastTime = true;

            int exIndex = ValidIndexes.ElementAt(UnityEngine.Random.Range(0, validCount));

            // Picks a centre Z far enough from both ends of the gap that the car's half-length
            // fits.
            float answer = UnityEngine.Random.Range(extents[exIndex].MinZ + carBound.extents.z, extents[exIndex].MaxZ - carBound.extents.z);

            // Example: with a gap from 0 to 100, half-length 2 and answer 40, the new interval is
            // 56..100 and the old one shrinks to 0..24, leaving 16 units clear on each side of the
            // centre.
            filledExtents++;
            extents[filledExtents].MinZ = answer + (carBound.extents.z + 14);
            extents[filledExtents].MaxZ = extents[exIndex].MaxZ;
            extents[exIndex].MaxZ = answer - (carBound.extents.z + 14);
            
            return answer;
        }

        
    }

    public TrafficObj[] trafficObjects;
    public int numberOfCarsPerTracks = 3;
    public int numberOfCarsInPool = 200;
    public BoxCollider BannedArea;
    GameObject[] trafficList;
    List<int> CarsToPlace = new List<int>();
    List<int> PlacedCars = new List<int>();
    List<int> AvailableLineIndexes;
    LineStatus[] Lines;
    Transform CamTransform;
    [HideInInspector]
    public bool HasOppositLines;

    /// <summary>
    /// Gives the X centre of each lane; AvailableLineIndexes and Lines use the same indices 0 to 3.
    /// </summary>
    public static float[] LinesX = new float[] { -5.8f, -1.7f, 1.7f, 5.8f };
	public static TrafficManager Instance {get; private set;}

	private void Awake()
    {
        bool notCareer = !(GameManager.Instance.gameMode == GameMode.Career);
		CamTransform = Camera.main.transform;
		AvailableLineIndexes = new List<int>(4) { 0, 1, 2, 3 };
		Lines = new LineStatus[4];
        HasOppositLines = GameManager.Instance.IsTowWayGame;

        // Only the first TrafficManager becomes Instance; later ones still build their own pool.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
			Debug.LogWarning("There are two or more TrafficManager in this scene. plz add only one");
        }

        trafficList = new GameObject[numberOfCarsInPool];

        for (int i = 0; i < numberOfCarsInPool; i++)
        {
            if(!notCareer)
            {
                // In Career mode, big prefabs are skipped, which leaves those slots null and keeps
                // them out of CarsToPlace.
                if (trafficObjects[i % trafficObjects.Length].IsBig) continue;
            }
			// Each car starts at its own far-off point, -(300 + 20i) on every axis (i = 2 gives
			// -340), so no two pooled cars share a spot.
			trafficList[i] = Instantiate(trafficObjects[i % trafficObjects.Length]
                , Vector3.one * (-(300 + i * 20)), Quaternion.Euler(0, 30, 0)) as GameObject;
            CarsToPlace.Add(i);
        }

    }

    public void PlaceCars(Bounds area)
    {
        FindCarsToPlace();

        StartCoroutine(MakeCar(area));
    }

    IEnumerator MakeCar(Bounds area)
    {
        //Take Next Cars
        List<int> ReservedCars = CarsToPlace.GetRange(0, Mathf.Min(CarsToPlace.Count, numberOfCarsPerTracks));
        // When fewer cars are queued than numberOfCarsPerTracks, only those are placed.
        PlacedCars.AddRange(ReservedCars);

        //Remove from cars to place
        CarsToPlace.RemoveRange(0, Mathf.Min(CarsToPlace.Count, numberOfCarsPerTracks));


        // The cars are reserved at once, but they are moved only after the next physics step.
        yield return new WaitForFixedUpdate();
        ResetPositionParameters(area);

        for (int i = 0; i < ReservedCars.Count; i++)
        {

            trafficList[ReservedCars[i]].transform.rotation = Quaternion.identity;
            // GetFreeZ uses only the Z size of these bounds, so it does not matter where the car
            // currently sits.
            trafficList[ReservedCars[i]].transform.position = FindEmptyPlace(trafficList[ReservedCars[i]].GetComponentInChildren<Collider>().bounds);
            // With two-way traffic, cars in the left lanes face the other way. This reads the
            // transform, which already holds the new place.
            if( HasOppositLines)
                if (trafficList[ReservedCars[i]].transform.position.x < 0) trafficList[ReservedCars[i]].transform.rotation = Quaternion.Euler(0, 180, 0);


            trafficList[ReservedCars[i]].GetComponent<TrafficAI>().Awake();
        }
    }

    void FindCarsToPlace()
    {
        // Cars behind the camera go back to the queue. The i-- keeps the scan from skipping the
        // element that shifts into slot i.
        for (int i = 0; i < PlacedCars.Count; i++)
        {
            if(trafficList[PlacedCars[i]].transform.position.z < CamTransform.position.z)
            {
                CarsToPlace.Add(PlacedCars[i]);
                PlacedCars.RemoveAt(i);
                i--;
            }
        }
    }

    void ResetPositionParameters(Bounds Area)
    {
        AvailableLineIndexes.Clear();
        AvailableLineIndexes.Capacity = 4;
        AvailableLineIndexes.Add(0);
        AvailableLineIndexes.Add(1);
        AvailableLineIndexes.Add(2);
        AvailableLineIndexes.Add(3);

        for (int i = 0; i < Lines.Length; i++)
        {
            if (Lines[i] == null) Lines[i] = new LineStatus();
            // Each lane's free range starts at the later of the area start and the far edge of
            // BannedArea, so no car is placed inside that area.
            Lines[i].Reset(Mathf.Max(Area.min.z,BannedArea.bounds.max.z), Area.max.z);
        }

    }


    Vector3 FindEmptyPlace(Bounds size)
    {
        // When every lane is full, the car is parked 100 units up instead.
        if (AvailableLineIndexes.Count == 0)
        {
            Debug.LogError("Too many cars to be placed");
            return Vector3.up * 100;
        }

        Vector3 Answer;
        int LineIndex = AvailableLineIndexes[Random.Range(0, AvailableLineIndexes.Count)];
        Answer.x = LinesX[LineIndex];
        Answer.y = 0;
        Answer.z = Lines[LineIndex].GetFreeZ(size);

        // A full lane leaves the draw pool for the rest of this batch. ResetPositionParameters
        // restores all four lanes for the next batch.
        if (Lines[LineIndex].IsFull)
            AvailableLineIndexes.Remove(LineIndex);


        return Answer;
    }

}
