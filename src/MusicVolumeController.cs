using UnityEngine;


public class AudioVolumeController : AudioVolumeControllerBase 
{
	private AudioSource audioSource  ;
	float Firstvolume  ;

	protected override void Awake()
	{
		audioSource=GetComponent<AudioSource>() ;
		// The volume set on the source is treated as full scale, and the settings level multiplies
		// it.
		Firstvolume=audioSource.volume  ;
		if(type==AudioSourceType.Sound)
			SetVolume(GameSettings.Instance.data.SoundLevel) ;
		else
			SetVolume(GameSettings.Instance.data.MusicLevel) ;

		base.Awake()	;
	}

	public override void SetVolume(float value)
	{
		if(audioSource!=null  )
			audioSource.volume=Firstvolume * value ;
	}
	
}



public abstract class AudioVolumeControllerBase : MonoBehaviour  
{
	public AudioSourceType type;
	public abstract void SetVolume( float value) ;
	protected virtual void Awake()
	{
		// Pause silences only Sound sources; music keeps playing. Removed first, so a second call
		// does not add them twice.
		GameManager.Instance.OnPause -= OnPause;
		GameManager.Instance.OnResume -= OnResume;
		GameManager.Instance.OnPause += OnPause;
		GameManager.Instance.OnResume += OnResume;
	}

	void OnDestroy()
	{
		GameManager.Instance.OnPause -= OnPause;
		GameManager.Instance.OnResume -= OnResume;
	}

	
	void OnPause()
	{
		if(type ==AudioSourceType.Sound)
		  {
			SetVolume( 0f) ;
		  }
	}
	
	void OnResume()
	{
		if(type ==AudioSourceType.Sound)
		  {
			SetVolume( GameSettings.Instance.data.SoundLevel) ;
		  }
	}
}


public class AudioVolumeControllerManualSource : AudioVolumeControllerBase 
{
	private AudioSource MySource  ;

	float FirstVolume   ;
	
	/// <summary>
	/// sshould be called per slections to audio clip so can register new source
	/// </summary>
	/// <param name="source">Source.</param>
	public void Init(AudioSource source)

	{
		MySource=source ;
		FirstVolume=MySource.volume  ;
	
		if(type==AudioSourceType.Sound)
			SetVolume(GameSettings.Instance.data.SoundLevel) ;
		else
			SetVolume(GameSettings.Instance.data.MusicLevel) ;
		
		// Registers the pause events on every Init; Awake removes them first, so they are held once.
		base.Awake()	;
	}
	
	public override void SetVolume(float value)
	{
		if(MySource!=null  )
			MySource.volume=FirstVolume * value ;
	}
	
}
