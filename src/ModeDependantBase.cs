using UnityEngine;

/// <summary>
/// Mode setup runs in Awake and again on every enable, so a side change shows up when the object is
/// reactivated.
/// </summary>
public abstract class ModeDependantBase : MonoBehaviour
{

	protected abstract void Init();
	/// <summary>
	/// Called in start if is in wanted mode
	/// </summary>
	protected abstract void InWantedMode();
	/// <summary>
	/// Called in start if is in cop mode
	/// </summary>
	protected abstract void InCopMode();



	/// <summary>
	/// Start is called by hand from Awake, and Unity calls Start and OnEnable again, so the mode
	/// handlers run several times.
	/// </summary>
	void Awake()
	{
		this.Init();
		Start();
	}

	void Start()
	{
		OnEnable();
	}

	void OnEnable()
	{
		if (GameManager.Instance.careerGameMode == CareerGameMode.police)
			InCopMode();
		else
			InWantedMode();
	}

}
