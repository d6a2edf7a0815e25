/*
 * Renders icon images for a car's body kits, vinyls, rims and spoilers. A coroutine builds the car
 * through the garage menu, hides the icon UI, adds a temporary camera and freezes time. For each
 * option group it aims the camera, rebuilds the car with one option index at a time and saves a
 * PNG under Assets/GUI/Textures. Afterwards it shows the UI again, removes the camera, restores
 * the time scale and calls OnComplete.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;

public class ScreenShotAgent : MonoBehaviour
{
	/// <summary>
	/// Spherical camera offset: radius in world units, theta is the angle in the XZ plane measured
	/// from +X, and phie is the angle down from +Y, both in degrees.
	/// </summary>
	struct CamTransformInfo
	{
		public float radius ;
		public float theta ;
		public float phie  ;
	}
	/// <summary>
	/// Multiplies only the X and Y parts of the camera offset, so on those axes the camera sits 70%
	/// as far out as on Z.
	/// </summary>
	const float xScale=.7f ;

	public void Capture(CarData data , Action OnComplete )
	{
		// Returns at once; OnComplete runs only after the last screenshot has been written.
		this.StartCoroutine(Capturing(data , OnComplete)) ;
		
	}

	IEnumerator Capturing(CarData data , Action OnComplete)
	{
		GameObject Car=FindObjectOfType<ClassicGarageMenu>().CreateFullCar(data);
		GameObject ToHide=GameObject.Find("IconUI Root")  ;
		ToHide.SetActive(false)  ;

		GameObject  CameraObj= new GameObject("ShotCamera")  ;
		Camera cam=CameraObj.AddComponent<Camera>();
		cam.backgroundColor=Color.black;
		cam.clearFlags=CameraClearFlags.SolidColor ;
		// Mask 1 renders only layer 0.
		cam.cullingMask=1  ;
		cam.fieldOfView =29  ;


		float timescale=Time.timeScale ;
		// The earlier scale is kept and put back before OnComplete. WaitForEndOfFrame does not
		// depend on time scale, so the loops keep running while time stands still.
		Time.timeScale=0f ;

		string BasePath="Assets/GUI/Textures/" ;
		data.userCarData.VinlyIndex=-1;
		data.userCarData.Color=-1 ;
		data.userCarData.RimIndex=0 ;
		data.userCarData.SpoilerIndex=-1 ;

		// Aims ahead of the collider center by 80% of its half-length along world Z; with
		// extents.z of 2, the target sits 1.6 units forward.
		Vector3 Center=Car.GetComponent<Collider>().bounds.center +Vector3.forward * Car.GetComponent<Collider>().bounds.extents.z * .8f  ;
		// With these values the camera offset from Center is about x = -1.57, y = 0.22, z = 2.79.
		SetCamTransform(CameraObj.transform , new CamTransformInfo(){radius=3.6f , phie=85f  , theta=128.8f  }  , Center );


		for(int i=0 ; i < data.SupportedBodyKit.Count ; i++)
		{
			data.userCarData.BodyKitIndex=i  ;

			Car=FindObjectOfType<ClassicGarageMenu>().CreateFullCar(data);

			string path=BasePath+"Bodykit icons/" + data.CarBrandName+"-"+data.CarModelName+"/" ;

			Directory.CreateDirectory(path ) ;
			path+="BodyKit"+i.ToString()+".png" ;
			// Deleting any old file first means the File.Exists wait below ends only once the new
			// capture exists.
			if(File.Exists(path))
				File.Delete(path) ;

			// Waiting for the end of the frame lets the rebuilt car render before the screen is
			// read.
			yield return new WaitForEndOfFrame() ;
			// The file is written after this call returns, so the loop polls each frame until it
			// appears.
			Application.CaptureScreenshot(path)   ;
			while(!File.Exists(path))
					yield return new WaitForEndOfFrame()  ;
		}
		// The other options go back to the values set before the first loop, so each group shows
		// only its own part.
		data.userCarData.Color=-1;
		data.userCarData.RimIndex=0 ;
		data.userCarData.BodyKitIndex=0 ;
		data.userCarData.VinlyIndex=-1 ;
		data.userCarData.SpoilerIndex=-1 ;
		Center=Car.GetComponent<Collider>().bounds.center ;
		SetCamTransform(CameraObj.transform , new CamTransformInfo(){radius=7.5f , phie=73f , theta=130f}  , Center  );

		for(int i=0 ; i < data.SupportedVinlys.Count ; i++)
		{
			data.userCarData.VinlyIndex=i  ;

			Car=FindObjectOfType<ClassicGarageMenu>().CreateFullCar(data);
			string path=BasePath+"Vinyles/" + data.CarBrandName+"-"+data.CarModelName+"/" ;

			Directory.CreateDirectory(path ) ;
			path+="VinylThumb"+i.ToString()+".png" ;
			if(File.Exists(path))
				File.Delete(path) ;

			yield return new WaitForEndOfFrame() ;
			Application.CaptureScreenshot(path)   ;
			while(!File.Exists(path))
				yield return new WaitForEndOfFrame()  ;

		}
		data.userCarData.Color=-1;
		data.userCarData.RimIndex=0 ;
		data.userCarData.BodyKitIndex=0 ;
		data.userCarData.VinlyIndex=-1 ;
		data.userCarData.SpoilerIndex=-1 ;
		Transform ring=Car.transform.FindChild("ring") ;
		SetCamTransform(CameraObj.transform , new CamTransformInfo(){radius=2f , phie=100 , theta=170f} ,ring );

		for(int i=0 ; i < data.SupportedRims.Count ; i++)
		{
			data.userCarData.RimIndex=i  ;

			Car=FindObjectOfType<ClassicGarageMenu>().CreateFullCar(data);
		
			string path=BasePath+"Rims/" + data.CarBrandName+"-"+data.CarModelName+"/" ;
			
			Directory.CreateDirectory(path ) ;
			path+="RimsIcon"+i.ToString()+".png" ;
			if(File.Exists(path))
				File.Delete(path) ;
			
			yield return new WaitForEndOfFrame() ;
			Application.CaptureScreenshot(path)   ;
			while(!File.Exists(path))
				yield return new WaitForEndOfFrame()  ;
		}
		data.userCarData.Color=-1;
		data.userCarData.RimIndex=0 ;
		data.userCarData.BodyKitIndex=0 ;
		data.userCarData.VinlyIndex=-1 ;
		data.userCarData.SpoilerIndex=-1 ;
		// Targets the rear top of the car; for example, with extents z 2.2 and y 0.7, the point
		// lies 1.8 units behind and 0.56 units above the center.
		Vector3 LookPos=Car.GetComponent<Collider>().bounds.center - Vector3.forward*(Car.GetComponent<Collider>().bounds.extents.z-0.4f)   ;
		LookPos+=Vector3.up * Car.GetComponent<Collider>().bounds.extents.y * .8f  ;
		SetCamTransform(CameraObj.transform , new CamTransformInfo(){radius=3.5f , phie=73f , theta=165.5f}  , LookPos );
		for(int i=0 ; i < data.SupportedSpoilers.Count ; i++)
		{
			data.userCarData.SpoilerIndex=i  ;

			Car=FindObjectOfType<ClassicGarageMenu>().CreateFullCar(data);
			
			string path=BasePath+"Spoliler/" + data.CarBrandName+"-"+data.CarModelName+"/" ;
			
			Directory.CreateDirectory(path ) ;
			path+="SpoilerIcon"+i.ToString()+".png" ;
			if(File.Exists(path))
				File.Delete(path) ;
			
			yield return new WaitForEndOfFrame() ;
			Application.CaptureScreenshot(path)   ;
			while(!File.Exists(path))
				yield return new WaitForEndOfFrame()  ;
		}
		data.userCarData.Color=-1;
		data.userCarData.RimIndex=0 ;
		data.userCarData.BodyKitIndex=0 ;
		data.userCarData.VinlyIndex=-1 ;
		data.userCarData.SpoilerIndex=-1 ;
		ToHide.SetActive(true)  ;
		Destroy(CameraObj) ;

		Time.timeScale=timescale ;
		OnComplete() ;
	
	}

	/// <summary>
	/// Turns the spherical info into a world offset from the target, places the camera there and
	/// faces it at the target; the Vector3 overload below uses the same math.
	/// </summary>
	void SetCamTransform(Transform cam  ,CamTransformInfo info  , Transform Target)
	{

		Vector3 pos=Vector3.zero ;
		pos.x += info.radius *xScale* (Mathf.Cos(info.theta*Mathf.Deg2Rad) * Mathf.Sin(info.phie*Mathf.Deg2Rad)) ;
		pos.y += info.radius *xScale* Mathf.Cos(info.phie*Mathf.Deg2Rad) ;
		pos.z += info.radius * (Mathf.Sin(info.theta*Mathf.Deg2Rad) * Mathf.Sin(info.phie*Mathf.Deg2Rad))  ;
		pos.x+=Target.position.x  ;
		pos.y+=Target.position.y  ;
		pos.z+=Target.position.z  ;
		cam.position=pos  ;

		cam.LookAt(Target);
	}
	
	void SetCamTransform(Transform cam  ,CamTransformInfo info  , Vector3 Target)
	{
		
		Vector3 pos=Vector3.zero ;
		pos.x += info.radius * xScale*(Mathf.Cos(info.theta*Mathf.Deg2Rad) * Mathf.Sin(info.phie*Mathf.Deg2Rad)) ;
		pos.y += info.radius *xScale* Mathf.Cos(info.phie*Mathf.Deg2Rad) ;
		pos.z += info.radius * (Mathf.Sin(info.theta*Mathf.Deg2Rad) * Mathf.Sin(info.phie*Mathf.Deg2Rad))  ;
		pos.x+=Target.x  ;
		pos.y+=Target.y  ;
		pos.z+=Target.z  ;
		cam.position=pos  ;
		
		cam.LookAt(Target);
	}
}
