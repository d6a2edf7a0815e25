/*
 * Starts the race level; when a CareerGarageUIManager is assigned, it first adds the garage's
 * items to the car and combines the meshes.
 */
using UnityEngine;

public class RaceButton : MonoBehaviour
{
	public CareerGarageUIManager Manager;
	public string LoadLevelName="TestLevel";

	public void OnClick(){
		LoadLevel (false);
	}

	/// <summary>
	/// Loads the level without checking the garage warnings
	/// </summary>
	public void ForceLevelLoad(){
		LoadLevel (true);
	}

	public void LoadLevel(bool ForceLoad=false){

		// A click stops here when CheckWarnings returns false, before any items are added.
		if(!ForceLoad && Manager != null && !Manager.CheckWarnings()){
			return;
		}
		if (Manager != null) {
			Manager.AddItemsToCar ();
			Manager.CombineMeshes ();
		}

		LevelChange.LoadLevelAsync (LoadLevelName,true);
	}
}
