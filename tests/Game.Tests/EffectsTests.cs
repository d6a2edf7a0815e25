/*
 * Drives a built race scene and checks the car, traffic, camera, engine-sound, light and quality
 * effects end to end, then drives two smaller setups: a lone engine-sound rig and a set of screen
 * widgets. Each script is added to an inactive object and filled in before the object is
 * activated, so its wake-up code sees its fields already set. Helpers build child objects,
 * multi-clip sounds and particle systems, replay the level-loaded message, and collect logged
 * errors. The tests share the game's singletons (GameSettings, GameManager, Localization) and set
 * what they need on them before building.
 */
using System;
using System.Collections.Generic;
using StandIn;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class EffectsTests : GameTest
{
    /// <summary>
    /// Creates a named object parented under the given one, so a script can find it by name among
    /// its owner's children.
    /// </summary>
    static GameObject Part(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    /// <summary>
    /// Builds a sound with the given number of one-second clips named clip0, clip1 and so on; a
    /// crash sound with 3 clips lets the test see which index was chosen.
    /// </summary>
    static EzSound Sound(int clips)
    {
        EzSound sound = new EzSound { clips = new AudioClip[clips] };
        for (int i = 0; i < clips; i++)
            sound.clips[i] = new AudioClip { name = "clip" + i, length = 1 };
        return sound;
    }

    static ParticleSystem Particles(GameObject parent, string name)
    {
        return Part(parent, name).AddComponent<ParticleSystem>();
    }

    // What Unity sends the objects of a level as it loads (the race scene is built after its load).
    static void LevelLoaded(GameObject root)
    {
        // Inactive objects are included (the true argument), and the message needs no receiver, so
        // objects without a handler are skipped quietly.
        foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
            t.gameObject.SendMessage("OnLevelWasLoaded", 0, SendMessageOptions.DontRequireReceiver);
    }

    // Errors logged from the scripts' own code (an exception's trace names its method).
    static List<string> Errors(params Type[] scripts)
    {
        // The match needs a space before the type name and a dot after it, as in "
        // EngineSoundFromRPM.Update", so a type name that only appears inside a longer word does
        // not count.
        return Engine.Log.FindAll(l => l.StartsWith("Error") && Array.Exists(scripts, t => l.Contains(" " + t.Name + ".")));
    }

    [Fact]
    public void Effects_on_the_car_traffic_and_road_run_the_camera_follows_sounds_and_lights_follow_the_race()
    {
        // Morning is set before the scene is built, so the head light starts switched off and the
        // later switch to night can be seen turning it on.
        GameSettings.Instance.data.dayType = DayTimeType.Morning;
        RaceScene race = RaceScene.Build();
        // The car is kept inactive while its effect components are added and filled in, and
        // activated only when all of them are set.
        GameObject car = race.Car.gameObject;
        // The car prefab's effects, set before it wakes.
        car.SetActive(false);
        Part(car, "Body");
        GameObject headLight = Part(car, "HeadLight");
        headLight.AddComponent<MeshRenderer>();
        headLight.AddComponent<HeadLightController>();
        CarSoundControllerNew sounds = car.AddComponent<CarSoundControllerNew>();
        sounds.GardrailSound = Sound(1);
        sounds.CrashWithtrafficsSound = Sound(3);
        sounds.BrakeSound = Sound(1);
        sounds.GearChaneSound = Sound(1);
        sounds.NitroSound = Sound(3);
        EngineSoundFromRPM engine = Part(car, "Engine").AddComponent<EngineSoundFromRPM>();
        // Three loops: index 2 ("High") is the one whose pitch is checked later against the revs.
        engine.sounds = new[] { Part(car, "Idle").AddComponent<AudioSource>(), Part(car, "Mid").AddComponent<AudioSource>(), Part(car, "High").AddComponent<AudioSource>() };
        engine.fallCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        NitroVisualEffect nitro = car.AddComponent<NitroVisualEffect>();
        nitro.nitroParticles = new[] { Particles(car, "Nitro") };
        car.AddComponent<GearChangingExhaustVisualEffect>().ExhaustEffects = new[] { Particles(car, "Exhaust") };
        car.AddComponent<CarMotionVisualEffect>();
        TireMarkController tires = car.AddComponent<TireMarkController>();
        tires.left = Part(car, "LeftMark").AddComponent<TrailRenderer>();
        tires.right = Part(car, "RightMark").AddComponent<TrailRenderer>();
        tires.leftSmoke = Particles(car, "LeftSmoke");
        tires.rightSmoke = Particles(car, "RightSmoke");
        FireTireMark fire = car.AddComponent<FireTireMark>();
        fire.leftFireTireMark = Particles(car, "LeftFire");
        fire.rightFireTireMark = Particles(car, "RightFire");
        GameObject wheel = Part(car, "Wheel");
        Part(wheel, "Rim").AddComponent<MeshRenderer>();
        car.AddComponent<WheelsRotator>().wheels = new List<Transform> { wheel.transform };
        car.AddComponent<ShakeCameraOnCrash>();
        GameObject sparks = Engine.Prefab("Sparks");
        sparks.AddComponent<ParticleSystem>();
        car.AddComponent<CrashVisualEffect>().ParticlePrefab = sparks;
        // Tires are in both the Good and Fantastic lists, but the fire marks are only in
        // Fantastic, so fire stays disabled until quality is raised to Fantastic.
        QualityComponentController quality = car.AddComponent<QualityComponentController>();
        quality.GoodComponents = new MonoBehaviour[] { tires };
        quality.BeautifulComponents = new MonoBehaviour[0];
        quality.FantasticComponents = new MonoBehaviour[] { tires, fire };
        car.SetActive(true);

        GameObject trafficCar = Object.FindObjectsOfType<TrafficAI>()[0].gameObject;
        // The traffic car's own active state is remembered and restored, so adding its crash sound
        // does not change whether it was already running.
        bool trafficActive = trafficCar.activeSelf;
        trafficCar.SetActive(false);
        TrafficSoundController trafficSound = trafficCar.AddComponent<TrafficSoundController>();
        trafficSound.CrashSound = Sound(2);
        trafficCar.SetActive(trafficActive);

        GameObject reflection = new GameObject("Reflection");
        GameObject road = new GameObject("RoadQuality");
        road.SetActive(false);
        // The reflection object is listed as active only in Fantastic, so at the starting quality
        // it is switched off, which the test checks before raising quality.
        road.AddComponent<QualityActiveObjects>().states = new[] { new QualityActiveObjects.ObjStateInQualityModes { theGameObject = reflection, InFantastic = true } };
        road.SetActive(true);
        // Sent after all the effect components exist, so every one of them receives it, including
        // those added after the scene was built.
        LevelLoaded(car);

        Device.axes["Vertical"] = 1;
        race.Drive(60);
        Transform cam = Camera.main.transform;
        // The chase camera is checked one frame after the drive, and must sit 9.9 units behind the
        // car along z (to 3 decimal places).
        Frames(1);
        Assert.Equal(race.Car.transform.position.z - 9.9f, cam.position.z, 3);
        // The engine loops' pitch follows the car's revs.
        float lowPitch = engine.sounds[2].pitch;
        // Even at low speed the high loop's pitch is above 1; it is kept to compare against the
        // pitch after faster driving.
        Assert.True(lowPitch > 1);
        race.Drive(200);
        Assert.True(race.Car.Speed > 100);
        Assert.True(sounds.GearChaneSound.Source.isPlaying);
        Frames(1);
        Assert.Equal(race.Car.transform.position.z - 9.9f, cam.position.z, 3);
        // The engine's RPM must equal the gear's percent exactly, not a smoothed copy of it.
        Assert.Equal(race.Car.GearInfo.CurrentGearPercent, engine.RPM);
        Assert.True(engine.sounds[2].pitch > lowPitch);

        // The camera button moves to the front view, which sits 1.3 up and 1.5 ahead of the car
        // and is saved under "CameraSetting" so the choice lasts.
        race.UI.CameraButton();
        race.Drive(30);
        Frames(1);
        Assert.Equal(race.Car.transform.position + new Vector3(0, 1.3f, 1.5f), cam.position);
        Assert.Equal(CameraFixed.CameraType.Front, EzSaverExtension.ReadFromFile<CameraFixed.Data>(null, "CameraSetting").type);

        race.Input.CarBrakePress();
        race.Drive(2);
        Assert.True(sounds.BrakeSound.Source.isPlaying);
        Assert.True(tires.left.enabled && tires.right.enabled && tires.leftSmoke.enableEmission);
        race.Input.CarBrakeRelease();
        // Each side of the crash gets its own collision: the car sees the traffic car closing at
        // 30 along z, the traffic car sees the same speed in the opposite direction.
        car.SendMessage("OnCollisionEnter", new Collision(trafficCar.GetComponent<Collider>(), new Vector3(0, 0, 30)));
        trafficCar.SendMessage("OnCollisionEnter", new Collision(car.GetComponent<Collider>(), new Vector3(0, 0, -30)));
        // At this impact the car picks the last of its three crash clips.
        Assert.Equal(sounds.CrashWithtrafficsSound.clips[2], sounds.CrashWithtrafficsSound.Source.clip);
        Assert.True(trafficSound.CrashSound.Source.isPlaying);

        Assert.False(headLight.GetComponent<Renderer>().enabled);
        GameSettings.Instance.data.dayType = DayTimeType.Night;
        // Setting the day type alone is not enough; DayChanged must be called before the head
        // light reacts on the following frames.
        GameSettings.Instance.DayChanged();
        race.Drive(30);
        Assert.True(headLight.GetComponent<Renderer>().enabled);

        Assert.False(reflection.activeSelf);
        Assert.False(fire.enabled);
        GameSettings.Instance.data.qulityType = QualityType.Fantastic;
        // Raising quality takes effect through SetSettingsToGame without any frames passing, as
        // the next asserts run straight after.
        GameSettings.Instance.SetSettingsToGame();
        Assert.True(reflection.activeSelf);
        Assert.True(fire.enabled);
        race.Drive(60);
        // Every script type touched in this test is listed, so an exception thrown from any of
        // them during the whole drive fails the test.
        Assert.Empty(Errors(typeof(HeadLightController), typeof(CarSoundControllerNew), typeof(EngineSoundFromRPM), typeof(NitroVisualEffect),
            typeof(GearChangingExhaustVisualEffect), typeof(CarMotionVisualEffect), typeof(TireMarkController), typeof(FireTireMark), typeof(WheelsRotator),
            typeof(ShakeCameraOnCrash), typeof(CrashVisualEffect), typeof(QualityComponentController), typeof(TrafficSoundController),
            typeof(QualityActiveObjects), typeof(CameraFixed), typeof(CameraController)));
    }

    // Four engine loops, one neighbour each side: the second leaves the window at full revs and
    // comes back before its fade-out ends.
    [Fact]
    public void Effects_an_engine_loop_back_in_the_rev_window_during_its_fade_out_fades_in_again()
    {
        GameObject car = new GameObject("Car");
        car.SetActive(false);
        car.AddComponent<Rigidbody>();
        CarMove move = car.AddComponent<CarMove>();
        move.speedCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        // Car movement is off, so the gear percent set by hand below is what drives the revs.
        move.enabled = false;
        EngineSoundFromRPM engine = Part(car, "Engine").AddComponent<EngineSoundFromRPM>();
        engine.sounds = new AudioSource[4];
        for (int i = 0; i < 4; i++)
            engine.sounds[i] = Part(car, "Loop" + i).AddComponent<AudioSource>();
        // One neighbour each side means that with four loops and the revs at the top, loop 1 falls
        // outside the window and begins to fade out.
        engine.countForPlay = 1;
        engine.fallCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        car.SetActive(true);
        // Ten frames let the loops settle at zero revs before the revs jump.
        Frames(10);
        move.GearInfo.CurrentGearPercent = 1;
        Frames(2);
        // After two frames at full revs loop 1 has started fading but has not finished.
        Assert.True(engine.sounds[1].volume < 0.9f);
        move.GearInfo.CurrentGearPercent = 0;
        Frames(10);
        Assert.True(engine.sounds[1].isPlaying);
        // Back inside the window, loop 1 must still be playing and faded fully back in, reaching
        // volume 1 to 3 decimal places.
        Assert.Equal(1, engine.sounds[1].volume, 3);
    }

    [Fact]
    public void Effects_screen_behaviours_follow_their_timer_the_career_side_and_the_language()
    {
        // A popup over the paused game whose Ok button clicks itself when its timer runs out.
        GameObject popupObject = new GameObject("PopUp");
        // The popup is built inactive so its fields are set before it wakes.
        popupObject.SetActive(false);
        InformivePopUp popup = popupObject.AddComponent<InformivePopUp>();
        popup.ResumeGameOnClose = true;
        GameObject text = Part(popupObject, "Text");
        text.AddComponent<UILabel>();
        popup.LocalizeProperty = text.AddComponent<UILocalize>();
        GameObject ok = Part(popupObject, "Ok");
        // The Ok button's click calls the popup's OnButton, which is what the timer fires when it
        // runs out.
        ok.AddComponent<UIButton>().onClick.Add(new EventDelegate(popup, "OnButton"));
        ButtonTimer timer = ok.AddComponent<ButtonTimer>();
        // A 3-second countdown with Parenthesis on, so its label reads like "(0)".
        timer.myTime = 3;
        timer.Parenthesis = true;
        timer.TimeLabel = Part(ok, "Time").AddComponent<UILabel>();
        popupObject.SetActive(true);
        Frames(1);
        // On its first frame the popup hides itself until Show is called.
        Assert.False(popupObject.activeSelf);
        // The game is paused before Show, so the later timeScale of 1 shows that closing resumed
        // the game through ResumeGameOnClose.
        GameManager.Instance.Pause();
        popup.Show("OK");
        // After 60 frames the 3-second timer has not yet run out and the popup is still shown with
        // the text passed to Show.
        Frames(60);
        Assert.True(popupObject.activeSelf);
        Assert.Equal("OK", text.GetComponent<UILabel>().text);
        // After 40 more frames the timer has clicked Ok, closing the popup and leaving its label
        // at "(0)".
        Frames(40);
        Assert.False(popupObject.activeSelf);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal("(0)", timer.TimeLabel.text);

        // Career-side widgets pick their sprite, key and texture by the side, again on each enable.
        GameManager.Instance.careerGameMode = CareerGameMode.police;
        GameObject badge = new GameObject("Badge");
        badge.SetActive(false);
        SpriteBasedMode sprite = badge.AddComponent<SpriteBasedMode>();
        badge.AddComponent<UISprite>();
        sprite.CopSpriteName = "cop";
        sprite.WantedSpriteName = "thief";
        GameObject title = Part(badge, "Title");
        title.AddComponent<UILabel>();
        title.AddComponent<UILocalize>();
        LocalizeBasedOnMode key = title.AddComponent<LocalizeBasedOnMode>();
        key.CopKey = "POLICE";
        key.WantedKey = "WANTED";
        Font english = new Font(), persian = new Font();
        title.AddComponent<FontOverLocalization>().data = new[] { new FontOverLocalizationData { Language = "English", font = english }, new FontOverLocalizationData { Language = "Persian", font = persian } };
        UITextureChange picture = badge.AddComponent<UITextureChange>();
        badge.AddComponent<UITexture>();
        // Only the police texture is given; with the wanted side the texture is not asserted.
        picture.CopTexture = new Texture2D();
        badge.SetActive(true);
        Frames(1);
        Assert.Equal("cop", badge.GetComponent<UISprite>().spriteName);
        Assert.Equal("POLICE", title.GetComponent<UILabel>().text);
        Assert.Same(picture.CopTexture, badge.GetComponent<UITexture>().mainTexture);
        GameManager.Instance.careerGameMode = CareerGameMode.wanted;
        // Deactivating and reactivating the badge re-runs its enable code, which picks the wanted
        // sprite and key straight away, with no frame in between.
        badge.SetActive(false);
        badge.SetActive(true);
        Assert.Equal("thief", badge.GetComponent<UISprite>().spriteName);
        Assert.Equal("WANTED", title.GetComponent<UILabel>().text);

        // The title's font follows the language the player picks.
        Localization.language = "Persian";
        // The font swaps as soon as the language is set, without a frame passing.
        Assert.Same(persian, title.GetComponent<UILabel>().trueTypeFont);
        Localization.language = "English";
        Assert.Same(english, title.GetComponent<UILabel>().trueTypeFont);
    }
}
