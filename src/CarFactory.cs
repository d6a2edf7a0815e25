/*
 * Builds player and enemy car GameObjects from career data assets and keeps one scene-persistent
 * factory reachable through GetCarFactory. CreateCar instantiates the chassis prefab and mounts
 * four ring wheels on rim dummies under Body. It then adds explosion, momentum, smoke and shield
 * components, can recolour materials, and moves every child to the Ignore Raycast layer.
 * CreateEnemyCar starts from CreateCar, then retags the car, adds one AI behaviour, strips
 * player-only parts, tunes CarMove and seats armed characters through AddCharacter. The
 * lastCarMaterial field carries the previous car's model name and material between CreateCar calls
 * so SetMaterialProperties can reuse that material.
 */
using UnityEngine;
using System.Collections.Generic;

public class CarFactory : MonoBehaviour {

	public CareerCarData[] CarDatas;
	public CareerEnemyCarData[] EnemyCarDatas;
	/// <summary>
	/// Set by the first factory whose Start runs; later copies destroy themselves, and
	/// OnLevelWasLoaded clears it so another factory can claim it.
	/// </summary>
	private static CarFactory Instance = null;
	public GameObject RahBandPrefab;
	public GameObject SosCopPrefab;
	public GameObject SosMotorPrefab;
	/// <summary>
	/// Remembers the previous car's model name and material; CreateCar writes the name and
	/// SetMaterialProperties reads and writes the material.
	/// </summary>
	private class LastCarMaterialData {
		public string carName;
		public Material mat;
	}
	private LastCarMaterialData lastCarMaterial = new LastCarMaterialData ();
	
	void Start () {
		if (Instance == null) {
			Instance = this;
			DontDestroyOnLoad (this.gameObject);
		} else if (Instance != this) {
			Destroy(this.gameObject);
		}
		// This disables every object already tagged Enemy, the same call CreateEnemyCar makes on
		// each car it builds; it runs even on a duplicate being destroyed, since Destroy takes
		// effect only at the end of the frame.
		GameObject[] enemies = GameObject.FindGameObjectsWithTag ("Enemy");
		for (int i = 0; i < enemies.Length; i ++) {
			GameManagerAgent.SetEnemyAdtiveState(enemies[i], false, 0);
		}
	}

	void OnLevelWasLoaded (int index) {
		// In these three scenes the persistent factory removes itself and nulls Instance, so a
		// factory placed in that scene can take Instance in its Start.
		if (Application.loadedLevelName == "CareerGameMode" || Application.loadedLevelName == "MainMenu" || Application.loadedLevelName == "GameMode") {
			Instance = null;
			Destroy (this.gameObject);
		}
	}

	/// <summary>
	/// Returns null before any factory's Start has run and after one of the listed scenes loads.
	/// </summary>
	public static CarFactory GetCarFactory () {
		return Instance;
	}
	
	public GameObject CreateCar (CareerCarData data) {
		GameObject car;
		// A direct Prefab reference wins; PrefabResource is used only when Prefab is null.
		if (data.Prefab != null) {
			car = Instantiate (data.Prefab, Vector3.zero, Quaternion.identity) as GameObject;
		} else {
			car = Instantiate (data.PrefabResource as GameObject, Vector3.zero, Quaternion.identity) as GameObject;
		}
		
		car.tag = "Player";

		// OnePiece cars skip the wheel and body-kit assembly, and later the recolouring and
		// enemy-part stripping, so their prefab is used as it comes.
		if (!data.OnePiece) {

			GameObject body;
			// Either way the rim dummies are looked up under the chosen body: the instantiated
			// kit, parented to Body, or the prefab's own Body/body child.
			if (data.AttachBodyKit) {
				body = Instantiate (data.BodyKitResource, Vector3.zero, Quaternion.identity) as GameObject;
				body.transform.SetParent (car.transform.Find ("Body"));
			} else {
				body = car.transform.Find ("Body/body").gameObject;
			}
			
			
			GameObject wheelFR = Instantiate (data.Ring, Vector3.zero, Quaternion.identity) as GameObject;
			GameObject wheelRR = Instantiate (data.Ring, Vector3.zero, Quaternion.identity) as GameObject;
			// The left wheels spawn turned 180 degrees about the up axis, mirroring the right
			// pair.
			GameObject wheelFL = Instantiate (data.Ring, Vector3.zero, Quaternion.AngleAxis (180, Vector3.up)) as GameObject;
			GameObject wheelRL = Instantiate (data.Ring, Vector3.zero, Quaternion.AngleAxis (180, Vector3.up)) as GameObject;
			
			wheelFR.transform.SetParent (body.transform.Find ("RimsDummyFR"));  
			wheelRR.transform.SetParent (body.transform.Find ("RimsDummyRR"));  
			wheelFL.transform.SetParent (body.transform.Find ("RimsDummyFL"));  
			wheelRL.transform.SetParent (body.transform.Find ("RimsDummyRL"));  
			
			wheelFR.transform.localPosition = Vector3.zero;
			wheelRR.transform.localPosition = Vector3.zero;
			wheelFL.transform.localPosition = Vector3.zero;
			wheelRL.transform.localPosition = Vector3.zero;
			
			// The wheels go into the list in the order FR, RR, FL, RL. Start is called by hand
			// while they still sit at zero local position under their dummies; the later SetParent
			// to the car root keeps their world pose by default.
			WheelsRotator wheelRotator = car.GetComponent<WheelsRotator> ();
			
			wheelRotator.wheels = new List<Transform> ();
			
			wheelRotator.wheels.Add (wheelFR.transform);  
			wheelRotator.wheels.Add (wheelRR.transform);  
			wheelRotator.wheels.Add (wheelFL.transform);  
			wheelRotator.wheels.Add (wheelRL.transform);  
			
			wheelRotator.Start ();
			
			wheelFR.transform.SetParent (car.transform);
			wheelRR.transform.SetParent (car.transform);
			wheelFL.transform.SetParent (car.transform);
			wheelRL.transform.SetParent (car.transform);
			
			// All four wheels share the name "ring", so a Find by name returns only one of them.
			wheelFR.name = "ring";
			wheelRR.name = "ring";
			wheelFL.name = "ring";
			wheelRL.name = "ring";
		}
		
		
		ExplosionBehaviour explosionBehavior = car.AddComponent <ExplosionBehaviour> ();
		
		explosionBehavior.BurnedObj = data.Burned;
		explosionBehavior.Offset = Vector3.up * 0.5f;
		explosionBehavior.ExplosionParticle = data.ExplosionParticle;
		
		car.AddComponent <ImpactMomentum> ().DragCoef = 8;
		
		if (!data.OnePiece && data.ModifyMaterial) {
			
			// Reuses the previous material only when this car has the same model name, colour and
			// vinyl as the last car built, so repeated builds of one look share a single Material
			// instead of allocating a new one each time.
			SetMaterialProperties (car.GetComponentsInChildren<Renderer> (), data.mat, data.color, data.Vinyl, lastCarMaterial.carName == data.CarModelName);
			// The name is stored after the call, so the next CreateCar compares its model name
			// against this car.
			lastCarMaterial.carName = data.CarModelName;
			
		}
		
		// GetComponentsInChildren also returns the root's own Transform; skipping it leaves the
		// car root on its original layer.
		Transform[] childs = car.GetComponentsInChildren<Transform> ();
		
		for (int i = 0; i < childs.Length; ++i) {
			if (childs [i] == car.transform) {
				continue;
			}
			childs [i].gameObject.layer = LayerMask.NameToLayer ("Ignore Raycast");
		}
		
		//smoke
		GameObject smokeClone = GameObject.Instantiate (data.SmokePart);
		
		Transform engineTransform = car.transform.Find ("Body/Engine");
		smokeClone.transform.SetParent (engineTransform);
		smokeClone.transform.localPosition = Vector3.zero;
		
		SmokeEffectOnLowHealth smokeEffect = car.AddComponent <SmokeEffectOnLowHealth> ();
		smokeEffect.InstancedSmoke = smokeClone.GetComponent <ParticleSystem> ();

		HealthShield shield = car.AddComponent<HealthShield> ();
		shield.ShieldValue = data.ShieldValue;
		
		return car;
	}

	public GameObject CreateEnemyCar (CareerEnemyCarData data, bool Evading, bool IsScort = false) {
		// The enemy is first built exactly like a player car, then adjusted.
		GameObject car = CreateCar (data);

		car.tag = "Enemy";
		CarMove carMove = car.GetComponent <CarMove>();

		DozdMoveMentAI aiBehavior;
		// IsScort takes precedence over Evading and retags the car "Scort", so the Enemy-tag
		// search in Start would not find it.
		if (IsScort) {
			aiBehavior = car.AddComponent<ScortAI> ();
			car.tag = "Scort";
		}
		else if (Evading) {
			aiBehavior = car.AddComponent <EvadeAI> ();
			
		} else {
            aiBehavior = car.AddComponent <DozdMoveMentAI> ();
		}
		
		aiBehavior.ChangeLineWeight = 0.001F;
        // Example: with a steerSpeed of 20 this gives 40 / 20 * 35 = 70 units, and a higher
        // steerSpeed gives a shorter ray.
        aiBehavior.RayCastDist = 40 / carMove.steerSpeed * 35;
        aiBehavior.MinDistToFrontCar = 8;
        aiBehavior.MinimumDistForChangeLine = 15;
        aiBehavior.MinSpeed = 10;
		// An escort built with Evading true also gets CanHitFromSide false.
		aiBehavior.CanHitFromSide = !Evading;
		aiBehavior.type = data.type;
		// These parts are stripped only from assembled cars. Destroy is deferred to the end of the
		// frame, so the objects still exist for the rest of this method.
		if (!data.OnePiece) {

			OverTakeController overTaker = car.GetComponentInChildren<OverTakeController>();

			Destroy (overTaker.gameObject);

			ZicZacController zigZagCont = car.GetComponentInChildren<ZicZacController>();

			Destroy (zigZagCont.gameObject);

			Destroy (car.GetComponent <SpeedDependedScoreController> ());
			Destroy (car.GetComponent <DistanceScoreController> ());
		}

		
		CollisionHandling collisionHndl = car.AddComponent <CollisionHandling> ();
		collisionHndl.OtherTag = "Player";
		collisionHndl.ZIntensity = 20;
		collisionHndl.XIntensity = 50;

		if (data.Siren != null) {
			GameObject newSiren = Instantiate (data.Siren, car.transform.position, car.transform.rotation) as GameObject;
			
			newSiren.transform.SetParent (car.transform.Find("Body"));


            newSiren.name = "siren";
		}

		// Wanted mode marks every seat's finder as Unique; police mode widens the comma-separated
		// target list and sets UpdateOnSosSpawn.
		bool uniqueTarget = GameManager.Instance.careerGameMode == CareerGameMode.wanted;
		bool updateOnSos = false;
		string targetTag = "Player";


		if(GameManager.Instance.careerGameMode == CareerGameMode.police){
			targetTag = "Player,SOS,Copter";
			updateOnSos = true;
		}
		
		// Each of the three seats is filled only if its resource exists and has a non-empty name.
		if (data.CharacterFRResource != null && !string.IsNullOrEmpty(data.CharacterFRResource.name)) {
			AddCharacter (car, "Character FR", targetTag, uniqueTarget, data.CharacterFRResource,updateOnSos);
		} 
		
		if (data.CharacterRR_Resource != null && !string.IsNullOrEmpty(data.CharacterRR_Resource.name)) {
			AddCharacter (car, "Character RR", targetTag, uniqueTarget, data.CharacterRR_Resource,updateOnSos);
		} 
		
		if (data.CharacterRL_Resource != null && !string.IsNullOrEmpty(data.CharacterRL_Resource.name)) {
			AddCharacter (car, "Character RL", targetTag, uniqueTarget, data.CharacterRL_Resource,updateOnSos);
		}
		carMove.maxSpeed = data.MaxSpeed;
		carMove.acceleration = data.Accleration;
		carMove.BrakeReduceSpeed = data.BrakeReduceSpeed;
		carMove.canStop = true;
		
		// Awake is invoked by hand only after the speed, acceleration and braking fields have been
		// written.
		carMove.Awake ();

		if (!data.OnePiece) {

			Destroy (car.GetComponent<NitroHint> ());

		}
		
		// This works independently of the ModifyMaterial recolour in CreateCar, and matches
		// renderers by material reference rather than by name.
		if (data.UseCacheMaterial) {
			AssignCacheMat (car.GetComponentsInChildren<Renderer> (), data.mat, data.color, data.Vinyl);
		}
		GameManagerAgent.SetEnemyAdtiveState (car, false, 0);
		return car;
	}

	public void AddCharacter (GameObject car, string ChildName, string TargetTag, bool UniqueTarget, GameObject characterPrefab, bool UpdateOnSos = false) {
		Transform model = car.transform.Find ("Body");
		Transform CharacterPlace = car.transform.Find ("Body/" + ChildName);
		// The character spawns at the seat's pose under Body. The TargetFinder is added to the
		// seat object, not the character, and is wired to the character's EnemyShot and its Angle.
		GameObject character = Instantiate (characterPrefab, CharacterPlace.position, CharacterPlace.rotation) as GameObject;
		character.transform.SetParent (model);
		character.GetComponentInChildren<ChacacterSpine> ().Refrence = character.transform;
		TargetFinder finder = CharacterPlace.gameObject.AddComponent <TargetFinder> ();
		EnemyShot shotBehave = character.GetComponentInChildren<EnemyShot> ();
		finder.TargetScript = shotBehave;

		finder.TargetTag = TargetTag;
		finder.Unique = UniqueTarget;

		finder.Angle = shotBehave.Angle;
		finder.UpdateOnSosSpawn = UpdateOnSos;
		// Only the rear-left seat gets a Copter priority of 1.
		if (CharacterPlace.name == "Character RL") {
			finder.Priority.Add("Copter", 1);
		}

		// The glass beside the seat is removed; a seat name other than these three leaves every
		// glass in place.
		if (CharacterPlace.name == "Character RL") {	
			DeleteGlasses (car, "Glass-RL");
		} else if (CharacterPlace.name == "Character RR") {
			DeleteGlasses (car, "Glass-RR");
		} else if (CharacterPlace.name == "Character FR") {
			DeleteGlasses (car, "Glass-FR");
		}


		// The first child is renamed and lifted directly under Body, keeping its world pose, after
		// Refrence has already been pointed at the character root.
		Transform mainCharacter = character.transform.GetChild (0);
		mainCharacter.name = "character";
		mainCharacter.SetParent (model);
		
	}
	
	private void SetMaterialProperties (Renderer[] renderers, Material refMat, Color col, Texture tex, bool useLastMaterial = false) {
		
		Material newMaterial = null;

		// Reuse needs all four conditions: the caller's flag, a stored material, an equal colour
		// and the same main texture object.
		if (useLastMaterial && lastCarMaterial.mat != null && lastCarMaterial.mat.color.Equals (col) && lastCarMaterial.mat.mainTexture == tex) {

			newMaterial = this.lastCarMaterial.mat;

		}
		
		// Renderers with no material, or whose sharedMaterial name differs from refMat.name, are
		// left untouched; if none match, lastCarMaterial.mat keeps its previous value.
		for (int i = 0; renderers != null && i < renderers.Length; ++i) {
			
			if (renderers [i] == null || renderers[i].sharedMaterial == null || renderers[i].sharedMaterial.name != refMat.name)
				continue;

			if (newMaterial == null) {
				// The first matching renderer's material is copied once and shared by every later
				// match and the next car of the same model, colour and vinyl.
				newMaterial = new Material (renderers [i].sharedMaterial);
				newMaterial.color = col;
				newMaterial.mainTexture = tex;
				lastCarMaterial.mat = newMaterial;
			}

			renderers [i].sharedMaterial = newMaterial;
		}
		
	}
	
	private void AssignCacheMat (Renderer[] renderers, Material BaseMat, Color col, Texture tex) {
		// One new Material copied from BaseMat is made on each call and shared by every matching
		// renderer of this car.
		Material newMaterial = new Material (BaseMat);
		
		newMaterial.color = col;
		newMaterial.mainTexture = tex;
		
		for (int i = 0; i < renderers.Length; ++i) {
			if (renderers [i].sharedMaterial == BaseMat) {
				renderers [i].material = newMaterial;
				
			}
			
		}
		
	}

	private void DeleteGlasses (GameObject car, string name) {
		// This overload skips inactive objects. Every active descendant with the exact name is
		// destroyed, and so is the root if its name matches.
		Transform[] childs = car.GetComponentsInChildren<Transform> ();
		for (int i = 0; i < childs.Length; ++i) {
			if (childs [i].name == name) {
				GameObject.Destroy (childs [i].gameObject);
			}
		}
	}

}
