/*
 * Builds the race level in code for the race tests: the player car with its score controllers, the
 * follow camera, a pooled traffic prefab, the road and clock, and the in-race menus. Every part is
 * made on an inactive object and switched on only when its fields are set, so each script wakes
 * with its inspector values in place and in the order the parts are activated. Build must run
 * after GameManager and the settings are in the state the menus before the race leave them. Drive
 * then runs frames and moves the car by its rigidbody velocity.
 */
using System.Reflection;
using StandIn;
using UnityEngine;

/// <summary>
/// What the race level ("TestLevel") holds, with its inspector fields set: the player car and its
/// score controllers, the camera, traffic and road, the clock, and the menus (InGameUI, PauseUI,
/// SaveMeUI, VideoAdUI, FinalUI) under MenuManager. Build it after GameManager and the settings
/// are as the menus before the race left them.
/// </summary>
public class RaceScene
{
    public CarMove Car;
    public CarInput Input;
    public OverTakeController OverTake;
    public ZicZacController ZicZac;
    public TrafficManager Traffic;
    public SeamlessTrackCreator Track;
    public ClockController Clock;
    public InGameUIController UI;
    public CountdownAnimation Countdown;
    public PauseMenuController Pause;
    public SaveMeMenu SaveMe;
    public VideoAdMenu VideoAd;
    public FinalScoreMenu FinalScore;

    /// <summary>
    /// Builds the level; its scripts wake in the order the level would have them, and its Start
    /// calls run at the next frame.
    /// </summary>
    public static RaceScene Build()
    {
        RaceScene scene = new RaceScene();
        // The level is switched first and Frame(0) runs at once, so everything built below is made
        // after the switch without moving the clock.
        Application.LoadLevel("TestLevel");
        Engine.Frame(0);

        GameObject car = Hidden("PlayerCar");
        // Tagged Player, and the camera MainCamera, so scripts that look them up by tag find them.
        car.tag = "Player";
        car.AddComponent<Rigidbody>();
        car.AddComponent<BoxCollider>().size = new Vector3(2, 1.5f, 4.5f);
        scene.Car = car.AddComponent<CarMove>();
        // A straight line from (0,0) to (1,1); with no gears the car's speed follows this curve
        // alone.
        scene.Car.speedCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        scene.Car.GearsData = new GearData[0];
        car.AddComponent<DistanceScoreController>();
        car.AddComponent<SpeedDependedScoreController>();
        car.AddComponent<UserCarLogicClassicMode>();
        // The overtake and zigzag triggers are children of the car, so they move with it.
        scene.OverTake = Trigger(car, "OverTake").AddComponent<OverTakeController>();
        scene.ZicZac = Trigger(car, "ZicZac").AddComponent<ZicZacController>();
        // The car wakes first, before the camera and the traffic that read it.
        car.SetActive(true);

        GameObject cam = Hidden("Main Camera");
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 3, -6);
        cam.AddComponent<Camera>();
        // Only CameraFixed runs; CameraScriptNew stays off.
        cam.AddComponent<CameraScriptNew>().enabled = false;
        cam.AddComponent<CameraFixed>().MotionParticle = new GameObject("MotionParticle").transform;
        cam.SetActive(true);
        new GameObject("UserCarController").AddComponent<UserCarController>();

        // Configured as a prefab that TrafficManager copies into its pool of 12 cars.
        GameObject trafficCar = Engine.Prefab("TrafficCar");
        trafficCar.tag = "Traffic";
        trafficCar.AddComponent<Rigidbody>();
        trafficCar.AddComponent<BoxCollider>().size = new Vector3(2, 1.5f, 4);
        trafficCar.AddComponent<ComponentControllerOnVisible>();
        trafficCar.AddComponent<TrafficAI>();
        trafficCar.AddComponent<BlinkVisual>();
        GameObject traffic = Hidden("TrafficManager");
        scene.Traffic = traffic.AddComponent<TrafficManager>();
        scene.Traffic.trafficObjects = new[] { new TrafficManager.TrafficObj { Prefab = trafficCar } };
        scene.Traffic.numberOfCarsInPool = 12;
        scene.Traffic.BannedArea = new GameObject("BannedArea").AddComponent<BoxCollider>();
        scene.Traffic.BannedArea.size = new Vector3(12, 2, 20);
        traffic.SetActive(true);

        GameObject piece = Engine.Prefab("Tracks/Road");
        // Every copy of the road piece carries its own seam trigger and street light.
        Trigger(piece, "Seam").AddComponent<SeamlessMover>();
        new GameObject("StreetLight").AddComponent<Light>().transform.parent = piece.transform;
        GameObject clock = Hidden("Clock");
        scene.Clock = clock.AddComponent<ClockController>();
        // Four states cover the day; the night state runs from 21 round to 6, so MinHour is
        // greater than MaxHour there.
        scene.Clock.timeInfos = new[]
        {
            Hours(ClockController.TimeState.MorningToNoon, 6, 12),
            Hours(ClockController.TimeState.NoonToAfterNoon, 12, 18),
            Hours(ClockController.TimeState.AfterNoonToNight, 18, 21, Color.black),
            Hours(ClockController.TimeState.NightToMorning, 21, 6, Color.black)
        };
        scene.Clock.SunLight = new GameObject("Sun").AddComponent<Light>();
        scene.Clock.SunLight.type = LightType.Directional;
        GameObject track = Hidden("Track");
        scene.Track = track.AddComponent<SeamlessTrackCreator>();
        // One environment with the single road piece, loaded by resource path.
        scene.Track.Tracks = new[] { new EnvironmentTracksData { environmentName = "Forest", TracksPrefabs = new[] { new DynamicGameObject { ResourcePath = "Tracks/Road" } } } };
        scene.Track.roadMaterial = new Material();
        scene.Track.oneWayRoad = new Texture2D();
        scene.Track.twoWayRoad = new Texture2D();
        scene.Track.TrafficRemover = new GameObject("TrafficRemover");
        scene.Track.TrafficRemover.AddComponent<BoxCollider>().isTrigger = true;
        scene.Track.TrafficRemover.AddComponent<TrafficRemover>();
        // The clock is given the track creator before both are activated, so it is set when either
        // wakes.
        scene.Clock.TrackCreator = scene.Track;
        clock.SetActive(true);
        track.SetActive(true);

        // Created before the menus so it exists when they wake; InGameUI is the one shown at
        // start.
        new GameObject("MenuManager").AddComponent<MenuManager>().defaultMenu = "InGameUI";

        GameObject inGame = Menu("InGameUI");
        GameObject countdown = Child(inGame, "Countdown");
        countdown.AddComponent<UILabel>();
        scene.Countdown = countdown.AddComponent<CountdownAnimation>();
        scene.UI = inGame.AddComponent<InGameUIController>();
        scene.UI.cameraFixed = cam.GetComponent<CameraFixed>();
        scene.UI.highSpeedLabel = PopupLabel(inGame, "HighSpeed");
        scene.UI.oppositLabel = PopupLabel(inGame, "Opposite");
        scene.UI.overtakeComboLabel = PopupLabel(inGame, "OvertakeCombo");
        scene.UI.ziczacComboLabel = PopupLabel(inGame, "ZicZacCombo");
        scene.UI.middleScreenScoreObject = Child(inGame, "MiddleScore").AddComponent<UIWidget>();
        Child(scene.UI.middleScreenScoreObject.gameObject, "Label").AddComponent<UILabel>();
        scene.UI.TutorialPopUp = Child(inGame, "TutorialPopUp").AddComponent<PopUp>();
        Child(scene.UI.TutorialPopUp.gameObject, "Text").AddComponent<UILabel>();
        Child(scene.UI.TutorialPopUp.gameObject, "Ok").AddComponent<UIButton>();
        // Called after the named fields are set, so only the fields still null get placeholders.
        Fill(scene.UI);
        GameObject controls = Child(inGame, "Controls");
        scene.Input = controls.AddComponent<CarInput>();
        scene.Input.GasPedalCollider = Child(controls, "Gas").AddComponent<BoxCollider>();

        // Pause, video-ad and final menus have no named fields; Fill gives each of them
        // placeholders.
        scene.Pause = Fill(Menu("PauseUI").AddComponent<PauseMenuController>());
        GameObject saveMe = Menu("SaveMeUI");
        scene.SaveMe = saveMe.AddComponent<SaveMeMenu>();
        scene.SaveMe.LifeCountLabel = Child(saveMe, "Lives").AddComponent<UILabel>();
        scene.SaveMe.LifeCountLabel.gameObject.AddComponent<UILocalize>();
        Fill(scene.SaveMe);
        scene.VideoAd = Fill(Menu("VideoAdUI").AddComponent<VideoAdMenu>());
        scene.FinalScore = Fill(Menu("FinalUI").AddComponent<FinalScoreMenu>());

        // The menus wake last, together, once the car, camera, traffic, track and every menu field
        // exist.
        foreach (MonoBehaviour menu in new MonoBehaviour[] { scene.UI, scene.Pause, scene.SaveMe, scene.VideoAd, scene.FinalScore })
            menu.gameObject.SetActive(true);
        return scene;
    }

    /// <summary>
    /// Runs frames and, as the physics engine would, moves the player car by the velocity its
    /// CarMove set (one physics step a frame).
    /// </summary>
    public void Drive(int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            // Each frame advances 1/30 of a second, while the car moves by one fixed step: with a
            // velocity of 10 and a fixedDeltaTime of 0.02 it moves 0.2 a frame.
            Engine.Frame(1 / 30f);
            // A time scale of 0 stops the car too, as when the pause menu is open.
            if (Car != null && Time.timeScale > 0)
                Car.transform.position += Car.GetComponent<Rigidbody>().velocity * Time.fixedDeltaTime;
        }
    }

    static GameObject Hidden(string name)
    {
        GameObject go = new GameObject(name);
        // Inactive from the start, so any component added later waits to wake until
        // SetActive(true).
        go.SetActive(false);
        return go;
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        // A child of an inactive object stays inactive in the hierarchy, so it too waits for its
        // parent.
        go.transform.parent = parent.transform;
        return go;
    }

    static GameObject Trigger(GameObject parent, string name)
    {
        GameObject go = Child(parent, name);
        // Trigger colliders report contacts without pushing the car.
        go.AddComponent<BoxCollider>().isTrigger = true;
        return go;
    }

    static GameObject Menu(string name)
    {
        GameObject go = Hidden(name);
        // Each menu gets its own UIRoot.
        go.AddComponent<UIRoot>();
        return go;
    }

    // A HUD label inside the popup whose tween shows it.
    static UILabel PopupLabel(GameObject root, string name)
    {
        // The label sits in a "Popup" child that holds the widget and the tween, so showing the
        // popup shows the label.
        GameObject popup = Child(root, name + "Popup");
        popup.AddComponent<UIWidget>();
        popup.AddComponent<UIPlayTween>();
        return Child(popup, name).AddComponent<UILabel>();
    }

    // The sun's colour over the hours; a dark sun is off and the street lights are on.
    static ClockController.TimeStateInfo Hours(ClockController.TimeState state, float min, float max, Color? sun = null)
    {
        // Every state turns the sun from 10 to 80 degrees along a linear curve, with one colour at
        // both ends.
        return new ClockController.TimeStateInfo
        {
            state = state, MinHour = min, MaxHour = max, StartLightXRotation = 10, EndLightXRotation = 80,
            Curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)), ColorA = sun ?? Color.white, ColorB = sun ?? Color.white
        };
    }

    // Every widget and object field the script's inspector leaves unset gets a placeholder child
    // named after it.
    static T Fill<T>(T script) where T : MonoBehaviour
    {
        // Only public instance fields are filled; private and serialized-private fields are left
        // as they are.
        foreach (FieldInfo field in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            // Fields already set keep their value, so this never replaces what Build assigned.
            if (field.GetValue(script) != null)
                continue;
            // GameObject fields get a bare child; UIWidget subclasses, UIProgressBar and PopUp
            // fields get a child with that component; other field types stay null.
            if (field.FieldType == typeof(GameObject))
                field.SetValue(script, Child(script.gameObject, field.Name));
            else if (typeof(UIWidget).IsAssignableFrom(field.FieldType) || field.FieldType == typeof(UIProgressBar) || field.FieldType == typeof(PopUp))
                field.SetValue(script, Child(script.gameObject, field.Name).AddComponent(field.FieldType));
        }
        return script;
    }
}
