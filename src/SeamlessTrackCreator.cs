/*
 * Builds an endless road from pooled track pieces. Awake instantiates and batches the pieces for
 * the chosen environment, lays numberOfTracksInuse of them end to end along +Z and fills them with
 * traffic. Each NextTrack call releases the oldest piece to the pool and puts a random free piece
 * at the far end. Update culls and shades the lights found in the pooled pieces, and Start hands
 * the day-night setup to the scene's ClockController.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable()]
public class EnvironmentTracksData
{
	public string environmentName;
	public DynamicGameObject[] TracksPrefabs;
	public bool UseNewDayNightSystem;
	[Header("Day Night Agent prefab")]
	public DynamicGameObject DayNightAgent;
}

public class SeamlessTrackCreator : MonoBehaviour {
    public EnvironmentTracksData[] Tracks;
	public Material roadMaterial  ;
	public Texture2D oneWayRoad ;
	public Texture2D twoWayRoad  ;
    struct IgnoredMesh
    {
        public Transform selfTransform ;
        public Transform originalParent ;
    }
    
    public static SeamlessTrackCreator Instance { get; private set; }
	public bool LightsActive{get{return lightsActive;}}
	
    public int currentEnvironmentIndex { get; private set; }
    public int numberOfTracksInuse = 5;
    /// <summary>
    /// Number of pieces placed behind z = 0; with 1, the first piece spans -TracksLen to 0.
    /// </summary>
    public int MidTrackIndex = 1;

    public GameObject TrafficRemover;
    /// <summary>
    /// Length of one piece along Z; every piece is placed at a whole multiple of it.
    /// </summary>
    public float TracksLen = 135.938f;
    public float Y_OffsetPosition = -0.16f;

    int currentTrackIndex;
    GameObject[] TracksInuseList;
    GameObject[] AllPooledTracks;
	List<Light> Lights ;
	bool lightsActive ;

    List<int> availableIndexes = new List<int>();
    /// <summary>
    /// Pool indices on the road, oldest first; together with availableIndexes, each pool index sits
    /// in exactly one of the two lists.
    /// </summary>
    List<int> chosenIndexes = new List<int>();

    List<IgnoredMesh> ignoredMeshes = new List<IgnoredMesh>(); 
	/// <summary>
	/// Six camera frustum planes plus a ground plane, filled by UpdatePlanes.
	/// </summary>
	Plane[] planes ;
	Transform Player ;
	Camera mainCamera ;
	bool initialized=false ;

	/// <summary>
	/// Public and guarded by initialized so that SetLightsInitialStates can run it before Unity
	/// does; any later call returns at once.
	/// </summary>
	public void Awake()
	{
		if(initialized)
			return ;
		initialized=true  ;
        // Make sure there is always only one instance of SeamlessTrackCreator
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Debug.LogWarning("There are two or more SeamlessTrackCreator in this scene. plz add only one");
            Destroy(this);
            return;
        }
        FindCurrentEnvironmentCurrentIndex();

        TracksInuseList = new GameObject[numberOfTracksInuse];
        // There are at least as many pool pieces as slots; for example, 3 prefabs and 5 slots give
        // 5 pieces built from prefabs 0,1,2,0,1. When the pool size equals the slot count,
        // NextTrack always reuses the piece it just released.
        AllPooledTracks = new GameObject[Mathf.Max(Tracks[currentEnvironmentIndex].TracksPrefabs.Length, numberOfTracksInuse)];
        currentTrackIndex = 0;

        // Initialize all the pooled tracks
        for (int i = 0; i < AllPooledTracks.Length; i++)
        {
            // Spawned at (-500, -500, -500); pieces not on the road stay there.
            AllPooledTracks[i] = Instantiate(Tracks[currentEnvironmentIndex].TracksPrefabs[i % Tracks[currentEnvironmentIndex].TracksPrefabs.Length], Vector3.one * -500, Quaternion.identity) as GameObject;

			// Animated parts are taken out before static batching so they are not merged, then put
			// back under their parents; these three calls must stay in this order.
			ExcludeAnimatedParts(AllPooledTracks[i].transform) ;
            // Combine the meshes together
			StaticBatchingUtility.Combine(AllPooledTracks[i]);

			IncludeAnimatedParts() ;

            // All the tracks are available in the beggining
            availableIndexes.Add(i);
        }

        // Choose the initial tracks
        for (int i = 0; i < TracksInuseList.Length; i++)
        {
            // Every piece chosen here goes into chosenIndexes in road order, and NextTrack
            // depends on that order.
            TracksInuseList[i] = AllPooledTracks[ChooseTrackNumber()];
        }

        // Position all the tracks 
        PositionAllTracks();
		// Sets the texture on the material itself, so every renderer using it shows the road for
		// the current game mode.
		roadMaterial.mainTexture=GameManager.Instance.IsTowWayGame? twoWayRoad:oneWayRoad ;

		// Runs after pooling, so it collects the lights from every pooled piece, whether in use or
		// not.
		FillInLights();


		// Find and store games objects
		Player=GameObject.FindWithTag("Player").transform ;
	}
	void Start () {
		InitLightningSystem() ;
	}
	void Update () 
	{
		Light brightest=null ;
		if(Player==null)
			return ;	
		if(lightsActive)
		{
			UpdatePlanes() ;
			
			for(int i=0 ; i < Lights.Count ; i++)
			{
				Transform myTr=Lights[i].transform ;
				// A light whose whole range lies behind the camera on Z is turned off; for
				// example, camera z 100, light z 80 and range 15 give 95 < 100.
				if(myTr.position.z+Lights[i].range < mainCamera.transform.position.z)
				{
					// Disable light behind the camera
					Lights[i].enabled=false ;
					
				}else
				{
					Lights[i].enabled=LightInView(Lights[i]) ;
					Lights[i].renderMode=LightRenderMode.Auto ;
				}

				// Of the enabled lights, only the one nearest the player along Z casts hard
				// shadows; when a nearer one is found, the earlier pick loses its shadows.
				if(Lights[i].enabled)
				{
					Lights[i].intensity=8f ;

					if(brightest==null)
					{
						Lights[i].shadows=LightShadows.Hard ;							
						brightest=Lights[i] ;
					}else if(Mathf.Abs(myTr.position.z - Player.position.z) < Mathf.Abs(brightest.transform.position.z - Player.position.z))
					{
						brightest.shadows=LightShadows.None ;
						Lights[i].shadows=LightShadows.Hard ;
						brightest=Lights[i] ;
					}else
					{
						Lights[i].shadows=LightShadows.None ;
					}
				}else
				{
					Lights[i].shadows=LightShadows.None ;
					Lights[i].intensity=0 ;
				}

			}

		}
	
	}

    /// <summary>
    /// Shoud be called anytime the player pass track unit
    /// </summary>
    public void NextTrack()
    {   
        // Move the corrent track index to availabe list
        availableIndexes.Add(chosenIndexes[0]);
        chosenIndexes.RemoveAt(0);

        // Update the visual tracks list
        UpdateTrackList();

        // Position the new 
        PositionNewTrack();

        // Incriment the track counter
        currentTrackIndex++;
    }

	/// <summary>
	/// Sets the flag directly, so it applies even when the state is unchanged, and calls Awake
	/// first if no lights were gathered yet. Turning on leaves the lights for Update to handle.
	/// </summary>
	public void SetLightsInitialStates(bool IsActive)
	{

		if(Lights==null)
			Awake() ;
		lightsActive=IsActive ;

		if(!IsActive)
		{
			if(Lights==null)
				return ;
			for(int i=0 ; i < Lights.Count ; i++)
			{
				Lights[i].enabled=false ;
				Lights[i].intensity=0 ;
				Lights[i].shadows=LightShadows.None ;						
			}
		}
	}

	/// <summary>
	/// Acts only on a change; switching on just sets the flag, and Update enables the visible
	/// lights from the next frame.
	/// </summary>
	public void SetLightsState(bool IsActive)
	{
		if(lightsActive==IsActive)
			return ;
		UpdateLightsState(IsActive) ;

	}

    /// <summary>
    /// Find the environment that is set up in GameManager
    /// </summary>
    void FindCurrentEnvironmentCurrentIndex()
    {
        // A value of -1 means choose by name. Any other value picks index locationIndex mod
        // Tracks.Length (7 with 3 environments gives 1) and is then reset to -1.
        if(GameManager.Instance.locationIndex==-1)
        {
            for (int i = 0; i < Tracks.Length; i++)
            {
                if (Tracks[i].environmentName == GameManager.Instance.LocationName)
                {
                    currentEnvironmentIndex = i;
                    break;
                }
            }
        }else// use random environment for challenge
        {
            currentEnvironmentIndex=GameManager.Instance.locationIndex%Tracks.Length ;
            GameManager.Instance.locationIndex=-1; 
        }
    }
    /// <summary>
    /// Choose a availabe random index , update the available and chosen list
    /// </summary>
    /// <returns></returns>
    int ChooseTrackNumber()
    {
        // Integer Random.Range excludes the upper bound, so any free index can be picked.
        int index = availableIndexes[Random.Range(0, availableIndexes.Count)];
        availableIndexes.Remove(index);
        chosenIndexes.Add(index);
        return index;
    }
    /// <summary>
    /// Start up the day/night system by getting ClockController specific to the environment
    /// </summary>
    void InitLightningSystem()
    {

        ClockController clock = FindObjectOfType<ClockController>();
         
        if (clock==null)
        {
            Debug.LogError("There is no ClockController in the scene");
            return;
        }
		clock.StartUp() ;

		DayNightShaderAgent dayNightAgent=null ;

		if(Tracks[currentEnvironmentIndex].UseNewDayNightSystem)
		{
			// An agent is created only for the new system; otherwise Init receives null.
			dayNightAgent=Instantiate((GameObject)Tracks[currentEnvironmentIndex].DayNightAgent).GetComponent<DayNightShaderAgent>() ;
		}
		clock.Init(Tracks[currentEnvironmentIndex].UseNewDayNightSystem ,dayNightAgent) ;


    }




    /// <summary>
    /// A tagged transform is detached with its whole subtree and not searched further; its old
    /// parent is kept for IncludeAnimatedParts.
    /// </summary>
    void ExcludeAnimatedParts(Transform tr)
    {
        if(tr.CompareTag("Animated"))
        {
            ignoredMeshes.Add(new IgnoredMesh(){selfTransform=tr  ,originalParent=tr.parent})   ;
            tr.SetParent(null)     ;
            return ;
        }

        // Backwards, so a child detached here does not shift the index of the next one.
        for(int i=tr.childCount-1 ; i >= 0 ; i--)
        {
            ExcludeAnimatedParts(tr.GetChild(i))  ;
        }
    }

    void IncludeAnimatedParts()
    {
        for(int i=0 ; i < ignoredMeshes.Count ; i++)
        {
            ignoredMeshes[i].selfTransform.SetParent(ignoredMeshes[i].originalParent) ;
        }
        ignoredMeshes.Clear() ;



    }
    /// <summary>
    /// Shifts every slot down by one, dropping slot 0 (the oldest piece, whose index NextTrack just
    /// released), and fills the last slot with a newly chosen piece.
    /// </summary>
    void UpdateTrackList()
    {
        // Save the current track
        for (int i = 0; i < TracksInuseList.Length - 1; i++)
        {
            TracksInuseList[i] = TracksInuseList[i + 1];
        }
        // Load the new track from the avaliabe tracks
        TracksInuseList[TracksInuseList.Length - 1] = AllPooledTracks[ChooseTrackNumber()];
    }
    /// <summary>
    /// With 5 slots, MidTrackIndex 1 and currentTrackIndex 0, the new piece goes to z = 4 ×
    /// TracksLen, right after the initial last piece, which spans 3 to 4 × TracksLen; traffic fills
    /// its span and the remover moves to 5 × TracksLen.
    /// </summary>
    void PositionNewTrack()
    {
        // Need to move the track to the front

        TracksInuseList[TracksInuseList.Length - 1].transform.position = Vector3.forward * (currentTrackIndex+numberOfTracksInuse-MidTrackIndex) * TracksLen + Vector3.up * Y_OffsetPosition;
		Bounds bd=new Bounds()  ;

		bd.SetMinMax(new Vector3(0,0,TracksInuseList[TracksInuseList.Length - 1].transform.position.z)	,new Vector3(0,0,TracksInuseList[TracksInuseList.Length - 1].transform.position.z+TracksLen)); 
		TrafficManager.Instance.PlaceCars(bd)	;
        // Position the traffic remover
        TrafficRemover.transform.position = Vector3.forward * (currentTrackIndex+numberOfTracksInuse-MidTrackIndex+1) * TracksLen + Vector3.up * Y_OffsetPosition;

    }
    void PositionAllTracks()
    {
        for (int i = 0; i < TracksInuseList.Length; i++)
        {
            // Slot i starts at (i - MidTrackIndex) × TracksLen; this loop places no traffic on
            // slot 0.
            TracksInuseList[i].transform.position = Vector3.forward * (i - MidTrackIndex) * TracksLen + Vector3.up * Y_OffsetPosition;
			if(i > 0)
			{
				Bounds bd=new Bounds()  ;
				bd.SetMinMax(new Vector3(0,0,TracksInuseList[i].transform.position.z)	,new Vector3(0,0,TracksInuseList[i].transform.position.z + TracksLen)); 
				TrafficManager.Instance.PlaceCars(bd)	;
			}

            // Position the traffic remover
            if (i == TracksInuseList.Length - 1)
            {
                TrafficRemover.transform.position = Vector3.forward * (i - MidTrackIndex + 1) * TracksLen + Vector3.up * Y_OffsetPosition;
				
            }
        }
    }
    void HideTracks()
    {
        for (int i = 0; i < AllPooledTracks.Length; i++)
        {
            foreach(var meshFilter in AllPooledTracks[i].GetComponentsInChildren<MeshFilter>())
            {
                 meshFilter.GetComponent<Renderer>().enabled=false ;
            }
        }
    }
    void ScaleShadowCasterBound()
    {
        for (int i = 0; i < AllPooledTracks.Length; i++)
        {
            foreach (var meshFilter in AllPooledTracks[i].GetComponentsInChildren<MeshFilter>())
            {
                if (meshFilter.CompareTag("ShadowCaster"))
                {
                    Mesh mesh = meshFilter.mesh;
                    // Doubles the bounds around the same center, so a size of 10 becomes 20;
                    // reading meshFilter.mesh gives this filter its own copy of the mesh.
                    mesh.bounds = new Bounds(mesh.bounds.center, mesh.bounds.size * 2f);
                    meshFilter.mesh = mesh;
                }
            }
        }
    }

    void FillInLights()
    {
		if(Lights==null)
		{
			Lights=new List<Light>() ;
			for (int i = 0; i < AllPooledTracks.Length; i++)
			{
				foreach (var light in AllPooledTracks[i].GetComponentsInChildren<Light>())
				{

					Lights.Add(light) ;
				}
			}
		}
	}


	void UpdatePlanes ()
	{
		if(planes==null)
		{
			mainCamera=Camera.main ;
			planes=new Plane[7] ;
			// The plane's normal points up through the origin, so TestPlanesAABB rejects any light
			// box that lies fully below y = 0.
			planes[6]=new Plane(Vector3.up , Vector3.zero)  ;
		}

		// Recomputed every frame from the camera cached on the first call.
		Plane[] cullingFrustumPlanes=GeometryUtility.CalculateFrustumPlanes(mainCamera)	;
		
		for(int i=0 ; i < 6 ; i++)
		{
			planes[i]=cullingFrustumPlanes[i] ;
		}

	}
		
	bool LightInView(Light theLight)
	{
		Vector3 center=theLight.transform.position ;
		float range=theLight.range ;
		for(int i=0 ; i < planes.Length ; i++)
		{
			// The test box is centered on the light, with side length equal to its range, so it
			// reaches half the range each way.
			Bounds testingBound=new Bounds(center , range*Vector3.one) ;
			if(!GeometryUtility.TestPlanesAABB(planes , testingBound))
				return false ;

		}

		return true  ;
	}


	/// <summary>
	/// Switching off disables every gathered light and zeroes its intensity; switching on only sets
	/// the flag.
	/// </summary>
	void UpdateLightsState(bool IsActive)
	{
		lightsActive=IsActive ;		
		if(Lights==null)
			return ;
		if(!IsActive)
		{
			for(int i=0 ; i < Lights.Count ; i ++)
			{
				Lights[i].enabled=false ;
				Lights[i].intensity=0;
				
			}
		}
	}
	
	/// <summary>
	/// Moves intensity toward the target by Speed per second until it matches exactly; for example,
	/// going from 8 to 0 at Speed 1 takes 8 seconds, and a target of 0 also disables the light.
	/// </summary>
	IEnumerator AnimateLightsIntensity(Light light , float TargetIntensity , float Speed=1)
	{
		while(light.intensity!=TargetIntensity)
		{
			light.intensity=Mathf.MoveTowards(light.intensity,TargetIntensity ,Speed*Time.deltaTime);
			yield return null  ;
		}
		
		if(TargetIntensity==0)
			light.enabled=false ;
	}
}
