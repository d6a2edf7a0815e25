using UnityEngine;

/// <summary>
/// Drives the in-race HUD from the player's car and the current classic stat, and picks which input
/// widgets and mode-specific panels are visible.
/// </summary>
public class InGameUIController : MonoBehaviour
{
    #region Public Fields
    [HideInInspector]
    public UILabel TutorialText;
    [HideInInspector]
    public UIButton TutOkBut;
    public AvatarDB avatarDB;

    public CameraFixed cameraFixed;
    /// <summary>
    /// Shows the total score.
    /// </summary>
    public UILabel scoreLabel;
    /// <summary>
    /// This distance label shows how many meters you have been driving.
    /// </summary>
    public UILabel distanceLabel;
    /// <summary>
    /// Shows the user's current speed.
    /// </summary>
    public UILabel speedLabel;
    /// <summary>
    /// Shows the distance travelled above 100 km/h.
    /// </summary>
    public UILabel highSpeedLabel;
    /// <summary>
    /// This labe shows how many meters are you driving in the opposite lane.
    /// </summary>
    public UILabel oppositLabel;
    /// <summary>
    /// This label shows overtake combo.
    /// </summary>
    public UILabel overtakeComboLabel;
    /// <summary>
    /// This label shows zicZac combo.
    /// </summary>
    public UILabel ziczacComboLabel;
    /// <summary>
    /// This is the score shown on the middle of ui
    /// </summary>
    public UIWidget middleScreenScoreObject;
    public UILabel TimerLabel;
    public UILabel[] DutyStartLabels;
    public UILabel Tip;
    /// <summary>
    /// Nitro loading progress bar.
    /// </summary>
    public UISprite nitroProgres;
    public UISprite Highlighter;
    public UISprite Highlighter2;
    public UISprite GasSprite;
    public UISprite BrakeSprite;
    public UISprite NitroSprite;
    public UIWidget DutiesContainer;
    public UIWidget HealthContainer;
    public UIProgressBar PlayerHealthProgress;
    public UIProgressBar EnemyHealthProgress;
    public UIProgressBar BustingProgress;
    public DutyUI[] Duties;
    public ItemGameUI[] Items;
    public GameObject ThrottleObject;
    public GameObject LeftBrakeObject;
    public GameObject RightBrakObject;
    public GameObject SteerSilderObject;
    public GameObject SteerButtonObject;
    public GameObject scoreObject;
    public GameObject timerObject;
    public GameObject PlayerHealthObject;
    public GameObject EnemyHealthObject;
    public GameObject NitroCapacityX2Object;
    public GameObject NitroPowerX2Object;
    public GameObject DamageX2Obj;
    public GameObject BustingObj;
    public GameObject ChangeCamButton;
    public GameObject HighScoreRecord;
    public GameObject ComboRecord;
    public PopUp DutyStartPopUp;
    public PopUp TutorialPopUp;
    public PopUp WarningPopUp;
    public UILabel WarningLabel;
    [HideInInspector]
    public float LastWarningTime = float.NegativeInfinity;
    public GameObject FriendViewPrefab;
    public UIExtensions.Grid ChallengeGrid;
    public UILocalize BustingLocalize;
    public LifeUIController LifeUIController;
    public AudioSource CheerSource;

    #endregion

    #region Private Fields

    /// <summary>
    /// User Car component
    /// </summary>
    private CarMove userCar;
    /// <summary>
    /// Zic zac combo controller of the user's car.
    /// </summary>
    private ZicZacController carZicZac;
    private OverTakeController carOverTake;

    private CurrentClassicStat currentScore;

    /// <summary>
    /// If the high speed pop up is visible.
    /// </summary>
    private bool isHighSpeedPopupVisible;
    /// <summary>
    /// If the opposite line pop up is visible.
    /// </summary>
    private bool isOppositPopupVisible;
    /// <summary>
    /// If the overtake combo pop up is visible.
    /// </summary>
    private bool isOvertakeComboPopupVisible;
    /// <summary>
    /// If the zicZac combo pop up is visible.
    /// </summary>
    private bool isZicZacComboPopupVisible;

    private UIRoot myRoot;

    private Camera MainCamera;

    private int lastComboCount;
    private float LastMeasuredtime;
    private bool ShownHighScoreRecord, ShownComboRecord;

    #endregion

    #region Unity Methods

    /// <summary>
    /// Sets up the initial UI state, finds the user's car and resets its combos.
    /// </summary>
    void Awake()
    {
        // Clears the floating combo label so nothing shows until the first nonzero combo is
        // reached.
        middleScreenScoreObject.GetComponentInChildren<UILabel>().text = string.Empty;

        myRoot = transform.root.GetComponent<UIRoot>();
        MainCamera = Camera.main;
        currentScore = ScoreManager.Instance.currentClassicStat;
        // The overtake and zigzag lookups below dereference userCar, so a scene with no CarMove
        // tagged "Player" fails here.
        FindUserCar();
        carOverTake = userCar.GetComponentInChildren<OverTakeController>();
        carZicZac = userCar.GetComponentInChildren<ZicZacController>();

        // Both combo controllers are reset before the HUD reads them, so a combo left over from a
        // previous run is not shown.
        carOverTake.Reset();
        carZicZac.Reset();

        SetupGameUIElements();

        SetUpInputElements();
    }

    /// <summary>
    /// Shows only the throttle, brake and steering widgets that match the saved acceleration and
    /// steering types; any other value leaves the objects as they are in the scene.
    /// </summary>
    public void SetUpInputElements()
    {
        if (GameSettings.Instance.data.accerationType == AccelerationType.Auto)
        {
            ThrottleObject.SetActive(false);
        }
        else if (GameSettings.Instance.data.accerationType == AccelerationType.Manual)
        {
            ThrottleObject.SetActive(true);
        }

        if (GameSettings.Instance.data.steeringType == SteeringType.Analog)
        {
            LeftBrakeObject.SetActive(false);
            SteerButtonObject.SetActive(false);

            RightBrakObject.SetActive(true);
            SteerSilderObject.SetActive(true);
        }
        else if (GameSettings.Instance.data.steeringType == SteeringType.Button)
        {
            LeftBrakeObject.SetActive(false);
            SteerSilderObject.SetActive(false);

            RightBrakObject.SetActive(true);
            SteerButtonObject.SetActive(true);
        }
        else if (GameSettings.Instance.data.steeringType == SteeringType.Tilt)
        {
            // Gyro steering has no slider or steer buttons, so the brake moves to the left side.
            RightBrakObject.SetActive(false);
            SteerSilderObject.SetActive(false);
            SteerButtonObject.SetActive(false);

            LeftBrakeObject.SetActive(true);
        }
    }

    /// <summary>
    /// Starts the game, showing the countdown first unless in career mode, and subscribes to the record events.
    /// </summary>
    void Start()
    {
        
        // Removing before adding keeps StartGame subscribed exactly once on the shared countdown,
        // even when this scene loads again.
        CountdownAnimation.Instance.EndEvent -= GameManager.Instance.StartGame;
        CountdownAnimation.Instance.EndEvent += GameManager.Instance.StartGame;

        // Career mode skips the countdown and starts the game immediately.
        if (GameManager.Instance.gameMode != GameMode.Career)
            CountdownAnimation.Instance.Show();
        else
            GameManager.Instance.StartGame();

        // LastMeasuredtime is set only here, so after the first 0.05 seconds the check in Update
        // is true on every frame.
        LastMeasuredtime = Time.time;

        // These are plain assignments, so they replace any handler another object had registered.
        ScoreManager.Instance.OnHighScoreRecordUpdate = OnHighScoreRecord;
        ScoreManager.Instance.OnComboRecordUpdate = OnComboRecord;
        // Each record banner is shown at most once per race; these flags are reset here for the
        // new race.
        ShownHighScoreRecord = false;
        ShownComboRecord = false;
    }
    
    void Update()
    {
        UpdateUITexts();
        UpdatePopupVisiblity();
        
        // Becomes true once 0.05 seconds have passed since Start and stays true, because
        // LastMeasuredtime is never updated afterwards.
        if(Time.time - LastMeasuredtime > 0.05f)
            ScoreManager.Instance.HighScoreInGame();
    }

    void OnDestroy()
    {
        ScoreManager.Instance.OnHighScoreRecordUpdate -= OnHighScoreRecord;
        ScoreManager.Instance.OnComboRecordUpdate -= OnComboRecord;
    }

    #endregion

    #region Generic Methods

    /// <summary>
    /// It is responsible for setting the initial values of the game in terms of the game mode.
    /// </summary>
    void SetupGameUIElements()
    {
        HighScoreRecord.SetActive(false);
        ComboRecord.SetActive(false);

        NitroCapacityX2Object.SetActive(false);
        NitroPowerX2Object.SetActive(false);
        DamageX2Obj.SetActive(false);
        Highlighter.gameObject.SetActive(false);
        Highlighter2.gameObject.SetActive(false);
        TutorialText = TutorialPopUp.GetComponentInChildren<UILabel>();
        TutOkBut = TutorialPopUp.GetComponentInChildren<UIButton>();
        BustingObj.SetActive(false);

        // Panels not switched off here stay in their scene state; the timer stays visible only in
        // Classic TimeTrial and in the non-Classic modes.
        switch (GameManager.Instance.gameMode)
        {
            case GameMode.Classic:
                PlayerHealthObject.SetActive(false);
                PlayerHealthObject.SetActive(false);
                EnemyHealthObject.SetActive(false);
                DutyStartPopUp.gameObject.SetActive(false);
                switch (GameManager.Instance.classicGameMode)
                {
                    case ClassicGameMode.Endless:
                        timerObject.SetActive(false);
                        break;
                    case ClassicGameMode.TimeTrial:
                        break;
                    case ClassicGameMode.FreeRide:
                        timerObject.SetActive(false);
                        break;
                }
                break;
            case GameMode.Career:
                scoreObject.SetActive(false);
                ChangeCamButton.SetActive(false);
                break;
            case GameMode.KnockOut:
                DutyStartPopUp.gameObject.SetActive(false);
                PlayerHealthObject.SetActive(false);
                EnemyHealthObject.SetActive(false);
                break;
            case GameMode.FriendPlay:
                PlayerHealthObject.SetActive(false);
                PlayerHealthObject.SetActive(false);
                EnemyHealthObject.SetActive(false);
                DutyStartPopUp.gameObject.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Finds the car tagged as the player.
    /// </summary>
    void FindUserCar()
    {
        // When several cars carry the Player tag, the last one found is kept.
        CarMove[] carMoves = FindObjectsOfType<CarMove>();

        foreach (CarMove carMove in carMoves)
        {
            if (carMove.CompareTag("Player"))
            {
                userCar = carMove;
            }
        }
    }

    /// <summary>
    /// Called by ScoreManager every time the record is beaten; the flag limits the banner and its
    /// sound to the first time.
    /// </summary>
    private void OnHighScoreRecord()
    {
        if (!ShownHighScoreRecord)
        {
            HighScoreRecord.SetActive(true);
            if (HighScoreRecord.GetComponent<AudioSource>() != null)
                HighScoreRecord.GetComponent<AudioSource>().Play();
            ShownHighScoreRecord = true;
        }
    }

    private void OnComboRecord()
    {
        if (!ShownComboRecord)
        {
            ComboRecord.SetActive(true);
            if (ComboRecord.GetComponent<AudioSource>() != null)
                ComboRecord.GetComponent<AudioSource>().Play();
            ShownComboRecord = true;
        }
    }

    #region Button Methods
    
    /// <summary>
    /// It is related to the pause button and is responsible for opening the pause menu in the game.
    /// </summary>
    public void PauseButton()
    {
        GameManager.Instance.Pause();
        MenuManager.Instance.Show("PauseUI");
    }
    
    /// <summary>
    /// It toggles between different camera angles.
    /// </summary>
    public void CameraButton()
    {
        cameraFixed.ToggleCamera();
    }

    /// <summary>
    /// Pauses the game when the application loses focus.
    /// </summary>
    void OnApplicationFocus(bool status)
    {
        // A false status means focus was lost, so the game pauses and opens the pause menu.
        if (!status)
            PauseButton();
    }

    #endregion

    #region Update Methods

    /// <summary>
    /// Updates the score, distance, speed, combo and nitro elements of the game user interface.
    /// </summary>
    private void UpdateUITexts()
    {
        // The stat totals are refreshed before they are read, so the labels show values from this
        // frame.
        ScoreManager.Instance.currentClassicStat.UpdatedScoreAndMoneyData();

        scoreLabel.text = currentScore.TotalScore.ToString("0");
        distanceLabel.text = currentScore.DistanceAmount.ToString("0.00");
        speedLabel.text = userCar.Speed.ToString("0");
        highSpeedLabel.text = currentScore.KeepAbove100KmhAmount.ToString("0.0");
        oppositLabel.text = currentScore.OppositLineAmount.ToString("0.0");

        //Update overtake combo text.
        if (carOverTake)
        {
            overtakeComboLabel.text = carOverTake.CurrentComboCount.ToString();
            // The floating number is refreshed only when the combo changes to a new nonzero value;
            // a drop to zero leaves the old text.
            if (carOverTake.CurrentComboCount != 0 && carOverTake.CurrentComboCount != lastComboCount)
            {
                middleScreenScoreObject.GetComponentInChildren<UILabel>().text = carOverTake.CurrentComboCount.ToString();

                if (lastComboCount != carOverTake.CurrentComboCount)
                {
                    // The floating number is placed over the car's screen position at the moment
                    // the combo changes, then its tweens restart from the beginning.
                    middleScreenScoreObject.transform.localPosition =
                        NGUIScreenSize.WorldToScreenPoint(myRoot, MainCamera, userCar.transform.position);

                    foreach (var tween in middleScreenScoreObject.GetComponentsInChildren<UITweener>())
                    {
                        tween.ResetToBeginning();
                        tween.Play();
                    }
                }
            }

            // The last value is stored even when it is zero, so the same count reached again after
            // a reset triggers the animation again.
            lastComboCount = carOverTake.CurrentComboCount;

        }


        //Update zicZac combo text
        if (carZicZac)
        {
            ziczacComboLabel.text = carZicZac.CurrentComboCount.ToString();
        }

        //Update nitro progress bar
        nitroProgres.fillAmount = userCar.nitroVolume;

        // The bar fades toward magenta while double-power nitro is in use and toward cyan
        // otherwise, at a rate of Time.deltaTime * 2 per frame.
        if (userCar.nitroInUse && userCar.IsUsingDoubleNitroPower)
        {
            nitroProgres.color = Color.Lerp(nitroProgres.color, Color.magenta, Time.deltaTime * 2);
        }
        else
        {
            nitroProgres.color = Color.Lerp(nitroProgres.color, Color.cyan, Time.deltaTime * 2);
        }
    }

    /// <summary>
    /// Shows or hides the warning, high speed, opposite lane and combo popups.
    /// </summary>
    private void UpdatePopupVisiblity()
    {
        // The warning stays up for 3 seconds after LastWarningTime; its NegativeInfinity start
        // keeps it hidden until a warning is set.
        if (Time.time < LastWarningTime + 3)
        {
            WarningPopUp.Show();
        }
        else
        {
            WarningPopUp.Close();
        }

        //If user travels on high speed.
        if (userCar.Speed > 100 && !isHighSpeedPopupVisible)
        {
            isHighSpeedPopupVisible = true;
            highSpeedLabel.parent.GetComponent<UIPlayTween>().Play(true);
        }
        else if (userCar.Speed < 100 && isHighSpeedPopupVisible)
        {
            isHighSpeedPopupVisible = false;
            highSpeedLabel.parent.GetComponent<UIPlayTween>().Play(false);
        }

        //If user travels on the opposite lane at high speed.
        if (userCar.InOppositLine && isHighSpeedPopupVisible && !isOppositPopupVisible)
        {//Show the popup.
            isOppositPopupVisible = true;
            oppositLabel.parent.GetComponent<UIPlayTween>().Play(true);
        }
        else if ((!userCar.InOppositLine && isOppositPopupVisible) || !isHighSpeedPopupVisible)
        {//Hide the popup.
            isOppositPopupVisible = false;
            oppositLabel.parent.GetComponent<UIPlayTween>().Play(false);
        }

        //Show overtake combo pop up.
        if (!isOvertakeComboPopupVisible && carOverTake && carOverTake.CurrentComboCount > 0)
        {
            isOvertakeComboPopupVisible = true;
            overtakeComboLabel.parent.GetComponent<UIPlayTween>().Play(true);
        }
        else if (isOvertakeComboPopupVisible && carOverTake.CurrentComboCount == 0)
        {
            isOvertakeComboPopupVisible = false;
            overtakeComboLabel.parent.GetComponent<UIPlayTween>().Play(false);
        }

        //Show zicZac combo pop up.
        if (!isZicZacComboPopupVisible && carZicZac && carZicZac.CurrentComboCount > 0)
        {
            isZicZacComboPopupVisible = true;
            ziczacComboLabel.parent.GetComponent<UIPlayTween>().Play(true);
        }
        else if (isZicZacComboPopupVisible && carZicZac.CurrentComboCount == 0)
        {
            isZicZacComboPopupVisible = false;
            ziczacComboLabel.parent.GetComponent<UIPlayTween>().Play(false);
        }

    }
    #endregion

    #endregion
}
