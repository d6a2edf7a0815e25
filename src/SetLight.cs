using UnityEngine;

[ExecuteInEditMode]
public class SetLight : MonoBehaviour {
	public Transform FakeLight ;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
		Vector4 lightDir=new Vector4(FakeLight.forward.x , FakeLight.forward.y , FakeLight.forward.z , 0) ;
		// Only the direction is kept. w is 0 so it stays a direction, and it is negated to point
		// toward the light.
		lightDir.Normalize() ;
		lightDir*=-1 ;
		GetComponent<Renderer>().sharedMaterial.SetVector("_FakeLightDir",lightDir	) ;
	}
}
