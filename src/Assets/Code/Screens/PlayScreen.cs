/*
 * Runs one level of play. init finds the level objects in the active scene, spawns the car and
 * wires the matching play UI, coin and star pickups, collision and drive sounds and world plugins;
 * only then does it set initialized and publish the static instance. FixedUpdate passes UI
 * controls to the car physics and tracks engine pitch, shake triggers and distance. Update eases
 * the camera toward the car and calls lose when the car falls too low or reports lost. lose and
 * finish leave PLAYING at most once, and levelEnded pushes a LevelCompletedData summary to
 * finished. disable tears down the UI and loads the empty scene, except for a parental gate
 * screen, which only freezes time.
 */
using System;
using System.Collections.Generic;
using Assets.Code.Advanced;
using Assets.Code.Configuration;
using Assets.Code.GamePlugins;
using Assets.Code.Models;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.PlayUI;
using Assets.Code.Sounds;
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using MovementEffects;
using UnityEngine;
using UnityEngine.UI;
using Log = com.beltelor.LORVARELLib.Logger.Log;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using Event = UnityEngine.Event;


namespace Assets.Code.Screens {
  public class PlayScreen : Screen, IMB_FixedUpdate, IMB_OnEnable {
    /// <summary>
    /// Holds Some only from the end of a successful init until disable clears it, so subscribers
    /// see None while a level is missing or being torn down.
    /// </summary>
    private static readonly IRxRef<Option<PlayScreen>> _instance =
      RxRef.a(Option<PlayScreen>.None);
    public static IRxVal<Option<PlayScreen>> rxInstance => _instance;
    public static Option<PlayScreen> instance => rxInstance.value;

    /// <summary>
    /// ps.car is read when the instance changes; init assigns car before publishing the instance,
    /// so a published screen already carries its car.
    /// </summary>
    public static readonly IRxVal<Option<BaseCar>> rxCarInstance = rxInstance.map(
      psOpt => psOpt.map(ps => ps.car)
    );
    public static Option<BaseCar> carInstance => rxCarInstance.value;

    [SerializeField] private float cameraShakeMagnitude = .2f;
    /// <summary>
    /// Compared with the change in body velocity between two fixed steps: dropping from (12,0) to
    /// (0,0) gives 12, which exceeds 10 and starts a half-second shake.
    /// </summary>
    [SerializeField] private float cameraShakeThreshold = 10;

    public Camera camera;
    public Audio coinAudio;
    private readonly Subject<LevelCompletedData> _finished =
      new Subject<LevelCompletedData>();
    public override bool useBackground => false;
    /// <summary>
    /// Moves PLAYING to LOST, or PLAYING to FINISHED and then to WON after finishDelaySeconds; lose
    /// and finish only act from PLAYING.
    /// </summary>
    private readonly RxRef<PlayState> _state = new RxRef<PlayState>(PlayState.PLAYING);
    /// <summary>
    /// Filled by the RC play UI when it reports a place; levelEnded sends it and then resets it to
    /// None.
    /// </summary>
    private Option<FinishPlace> finishedPlace = Option<FinishPlace>.None;

    public readonly RxRef<int> achievementStars = new RxRef<int>(0);

    public override bool recordInHistory => false;
    public override bool backButtonEnabled(GameFlavor flavor) =>
      flavor != GameFlavor.PLATFORMER;
    public Observable<LevelCompletedData> finished => _finished;
    public IRxVal<PlayState> state => _state;

    [SerializeField] private AudioSource carDriveAudio;
    [SerializeField] private Text distanceText;

    private BaseCar car;
    private int coins;
    /// <summary>
    /// Both constants are offsets above level.bottomLineZ rather than absolute heights.
    /// </summary>
    private const float MIN_CAMERA_Y = 4f;
    private const float DEATH_Y = -20f;
    private float finishDelaySeconds;
    private float shakeSeconds;
    private Vector2 prevVelocity;
    private float realStartTime;
    private int startFrame;
    private float startedDrivingTime;
    private float currentTime;
    private GameObject levelGO;
    private Level level;
    private WorldBindingLevelPart worldLp;
    private bool initialized;
    private bool toggledGoButton;
    /// <summary>
    /// gotForce sets this to 5 and each FixedUpdate counts it down; shake checks need it negative,
    /// so the next six fixed steps ignore velocity jumps.
    /// </summary>
    private int pauseShake;
    private PlayUI.PlayUI playUI;
    private Dictionary<int, SoundInfo> collisionSounds;

    /// <summary>
    /// None means the world binding's value is used; init resets all three overrides to None.
    /// </summary>
    public Option<float> customCameraZoom;
    public Option<float> customCameraZoomSpeed;
    public Option<float> customCameraMoveSpeed;
    [NonSerialized] public float customShakeSeconds;
    [NonSerialized] public float customShakeMagnitude;
    [NonSerialized] public bool moveCamera = true;

    private float distance;
    private Vector3 carLastPos;
    private WorldBinding world;

    /// <summary>
    /// A zero time-scale multiplier that pause and resume switch on and off.
    /// </summary>
    private readonly TimeScaleMultiplier stopTime = TimeScaleMultiplier.a(0f, false);

    public enum PlayState {
      PLAYING,
      FINISHED,
      LOST,
      WON
    }

    public struct CarInput {
      public readonly BaseCar.DriveMode driveMode;
      public readonly float tilt;

      public CarInput(BaseCar.DriveMode driveMode, float tilt) {
        this.driveMode = driveMode;
        this.tilt = tilt;
      }
    }

    /// <summary>
    /// Counts recent plays per SoundInfo instance id; each play adds one and a delayed callback
    /// removes it again.
    /// </summary>
    private readonly Dictionary<int, int> activeCollisionSounds = new Dictionary<int, int>();

    private static event Action<PlayScreen> _onPlayScreenInitialized;
    /// <summary>
    /// If a screen is already published, the callback runs at once and is not stored; otherwise it
    /// waits for init to finish and runs once.
    /// </summary>
    public static void onPlayScreenInitialized(Action<PlayScreen> callback) {
      foreach (var i in instance) {
        callback(i);
        return;
      }
      _onPlayScreenInitialized += callback;
    }

    /// <summary>
    /// The distance readout is only kept in the editor; elsewhere it is hidden and Update leaves it
    /// alone.
    /// </summary>
    protected override void init() {
      camera.transparencySortMode = TransparencySortMode.Orthographic;
      if (Application.isEditor) {
        distanceText.text = $"{distance}m";
      } else {
        distanceText.gameObject.SetActive(false);
      }
    }

    public void Start() {
      // Builds a fake result with fixed coins, FPS, distance and speed but the real stars and play
      // time, pushed straight to finished without a state change.
      System.Action<uint> testFinishedAct = place => _finished.push(new LevelCompletedData(
        won: true,
        coins: 111,
        achievementStars: achievementStars.value,
        levelTime: getLevelPlayTime(),
        avgFPS: 100,
        advancedData: F.opt(car as AdvancedCar).map(
          adv => new LevelCompletedAdvancedData(
            adv.backflips.value, adv.frontflips.value, adv.perfectRun.value
          )
        ),
        distance: 10000,
        maxSpeed: 20,
        finishedPlace: F.some(new FinishPlace(place))
      ));
      
      // Adds one debug console entry per place, one to five, each time the console is shown.
      DConsole.instance.onShow += dc => {
        var registrar = dc.registrarFor("RC racing");
        registrar.register("On Finished place 1st", () => testFinishedAct(1));
        registrar.register("On Finished place 2nd", () => testFinishedAct(2));
        registrar.register("On Finished place 3rd", () => testFinishedAct(3));
        registrar.register("On Finished place 4th", () => testFinishedAct(4));
        registrar.register("On Finished place 5th", () => testFinishedAct(5));
      };
    }

    public void FixedUpdate() {
      // Before a successful init, car and playUI are not set up, so nothing runs.
      if (!initialized) return;

      var input = playUI.fixedUpdateControls();
      var mode = input.driveMode;
      // In the editor, debug builds and the Windows player, the A shortcut toggle forces forward
      // acceleration whatever the UI reports.
      if (
        (Application.isEditor || UnityEngine.Debug.isDebugBuild ||
        Application.platform == RuntimePlatform.WindowsPlayer) &&
        toggledGoButton
      ) {
        mode = BaseCar.DriveMode.AccelerateForward;
      }

      car.updatePhysics(mode, Mathf.Clamp(input.tilt, -1, 1));

      var advCar = car as AdvancedCar;
      if (advCar != null) {
        // While an advanced car has not started driving, the start time keeps moving forward, so
        // play time counts from its first driving step.
        if (!advCar.startedDriving) {
          startedDrivingTime = Time.time;
        }
      }
      // Once the state leaves PLAYING, currentTime stops updating, which freezes getLevelPlayTime.
      if (state.value == PlayState.PLAYING)
        currentTime = Time.time;

      var drivingForward = mode != BaseCar.DriveMode.Nothing && !car.wheelPositionsLocked;
      
      //engine audio modulation
      if (car.carSprites && car.carSprites.customAudio) {
        car.carSprites.customAudio.fixedUpdate(drivingForward);
      }
      else {
        var speed = car.body.velocity.magnitude;
        // With the built-in engine sound at speed 10, pitch is .8 + .5 = 1.3 while driving and .8
        // otherwise.
        carDriveAudio.pitch = .8f + (drivingForward ? speed * .05f : 0f);
      }

      var velocity = car.body.velocity;

      //car shake:
      if (pauseShake < 0 && (prevVelocity - velocity).magnitude > cameraShakeThreshold) {
        shakeSeconds = .5f;
        if (worldLp.carShakeSound) {
          worldLp.carShakeSound.play(1);
        }
      }
      pauseShake--;

      prevVelocity = velocity;

      // Adds the distance moved in each step, so this is path length, not straight-line distance
      // from the start.
      distance += (carLastPos - car.body.transform.position).magnitude;
      carLastPos = car.body.transform.position;
    }

    public float getLevelPlayTime() {
      // Time from when driving started to the last PLAYING step; for example 12.5 - 2.0 gives 10.5
      // seconds.
      return currentTime - startedDrivingTime;
    }

    internal void Update() {
      // These shortcuts come before the initialized check, so restart works even when the level
      // failed to set up.
      if (TestingShortcuts.enabled) {
        if (Input.GetKeyDown(KeyCode.R)) eventStream.push(ScreenEventRestartClicked.instance);
        if (Input.GetKeyDown(KeyCode.A)) toggledGoButton = !toggledGoButton;
        if (Input.GetKeyDown(KeyCode.F)) finish();
      }
      if (!initialized) return;
      var carLoc = car.body.transform.position;

      // The camera pulls in as the car speeds up: a zoom of 20 with cameraSpeedZoom .5 at speed 10
      // gives 15. A custom zoom replaces this entirely.
      float zoom = world.initialCameraZoom - world.cameraSpeedZoom * car.body.velocity.magnitude;
      foreach (var customZoom in customCameraZoom) {
        zoom = customZoom;
      }

      var newCamPos = new Vector3(
        carLoc.x,
        carLoc.y,
        zoom
      );


      // The floor is applied before the x offset, the world cameraY and shake are added, so those
      // can still move the camera below it.
      if (newCamPos.y < MIN_CAMERA_Y + level.bottomLineZ) newCamPos.y = MIN_CAMERA_Y + level.bottomLineZ;
      newCamPos.x += 7; //cameraOffset

      newCamPos.y += world.cameraY;

      //Camera Shaking !
      if (shakeSeconds > 0) {
        shakeSeconds -= Time.deltaTime;
        // onUnitSphere also has a z part, so shaking jitters the zoom as well as the position.
        newCamPos += Random.onUnitSphere * cameraShakeMagnitude;
      }
      if (customShakeSeconds > 0) {
        customShakeSeconds -= Time.deltaTime;
        newCamPos += Random.onUnitSphere * customShakeMagnitude;
      }
      
      var mc = moveCamera;
      // In the editor, holding the right mouse button freezes the camera for that frame.
      if (Application.isEditor && Input.GetMouseButton(1))
        mc = false;


      if (Application.isEditor) {
        distanceText.text = $"{distance:F} m";
      }

      if (mc) {
        float speed = world.cameraMoveChangeSpeed;
        foreach (var customSpeed in customCameraMoveSpeed)
          speed = customSpeed;

        var prevPos = camera.transform.position;

        float zoomSpeed = world.cameraZoomChangeSpeed;
        foreach (var customSpeed in customCameraZoomSpeed)
          zoomSpeed = customSpeed;

        // Each frame covers deltaTime times speed of the gap; speed 5 at 60 fps closes about 8%.
        // Once the factor reaches 1, Lerp clamps and the camera snaps to the target.
        camera.transform.position = new Vector3(
          Mathf.Lerp(prevPos.x, newCamPos.x, Time.deltaTime * speed),
          Mathf.Lerp(prevPos.y, newCamPos.y, Time.deltaTime * speed),
          Mathf.Lerp(prevPos.z, newCamPos.z, Time.deltaTime * zoomSpeed)
        );
      }

      // Both checks run every frame, so lose must ignore calls after the first.
      if (carLoc.y < DEATH_Y + level.bottomLineZ) lose();

      if (car.lost) {
        lose();
      }
    }

    /// <summary>
    /// Returns this so callers can chain; on failure it still returns this, but uninitialized.
    /// </summary>
    public PlayScreen init(
      BaseCar carPrefab, Option<CarSprites> carSprites, WorldBinding world, string label,
      LevelId levelId, IRxVal<bool> moveGUIUp
    ) {
      nameSuffix = label;
      this.world = world;
      customCameraZoomSpeed = F.none<float>();
      customCameraZoom = F.none<float>();
      customCameraMoveSpeed = F.none<float>();

      camera.farClipPlane = world.cameraFarClip;

      moveCamera = true;

      levelGO = GameObject.Find("Level");
      var startPosition = GameObject.Find("Level/Start Position");

      // An early return leaves initialized false, so FixedUpdate and Update do nothing for a level
      // that could not be set up.
      if (levelGO == null || startPosition == null) {
        Log.error("Can't initialize level. " +
          $"[scene name={SceneManager.GetActiveScene().name}]" +
          $"[levelGO={levelGO}][startPos={startPosition}]"
        );
        return this;
      }

      level = levelGO.GetComponent<Level>();
      
      // Falls back to an empty part so that later worldLp reads do not fail on a level with no
      // binding set.
      worldLp = F.opt(level.worldBindingLp).getOrElse(delegate {
        Log.error($"Level.worldBindingLp is empty on {label}");
        return new WorldBindingLevelPart();
      });

      WaterSplash.initWorld(worldLp.splashParticles);

      // Without a level-specific delay, the WON state follows FINISHED after half a second.
      finishDelaySeconds = level.useFinishDelay ? level.finishDelaySeconds : .5f;

      coins = 0;
      distance = 0;
      achievementStars.value = 0;
      toggledGoButton = false;
      realStartTime = Time.realtimeSinceStartup;
      // Set here and, for an advanced car, pushed forward by FixedUpdate until it starts driving.
      startedDrivingTime = Time.time;
      startFrame = Time.frameCount;
      _state.value = PlayState.PLAYING;

      car = Instantiate(carPrefab);
      car.init(
        true, world.playerStartingHp,
        carSprites.map(cs => F.t(cs, worldLp.carAudioGroup))
      );
      car.transform.position =
        startPosition.transform.position.with3(z: world.carZ);
      // Starts the distance tracker at the spawn point, so the first step does not count a jump
      // from the prefab's position.
      carLastPos = car.body.transform.position;

      playUI = world.playUIPrefab.clone(parent: transform);
      
      // The play UI variant is chosen by runtime type; each of these loops runs at most once.
      foreach (var standardPlayUI in (playUI as StandardPlayUI).opt()) {
        standardPlayUI.goButtonImage.sprite = world.playIcon;

        standardPlayUI.init(
          gameConfig, selectedWorld.value.binding, moveGUIUp,
          car.healthOpt.map(a => a.asVal)
        );
      }

      foreach (var advanced in (playUI as AdvancedPlayUI).opt()) {
        // Requires the car to be an AdvancedCar when the UI is an AdvancedPlayUI; otherwise the
        // direct cast throws.
        var advCar = (AdvancedCar) car;
        advanced.init(this, advCar, this.world.getAchievements(levelId));

        advanced.pausePanelRestart.uiClick().subscribe(_ => 
          eventStream.push(ScreenEventRestartClicked.instance));
        advanced.pausePanelHome.uiClick().subscribe(_ =>
          eventStream.push(ScreenEventHomeClicked.instance));
      }

      foreach (var rcar in (car as Car).opt()) {
        foreach (var rc in (playUI as RCPlayUI).opt()) {
          rc.init(rcar, _state);
          // Only stores the place; it is reported once the level ends.
          rc.onRCFinished.subscribe(place => finishedPlace = place.some());
        }
      }

      foreach (var tank in (playUI as TankPlayUI).opt()) {
        tank.init(car);
      }

      foreach (var ff in (playUI as FirefighterPlayUI).opt()) {
        ff.init(car);
      }

      foreach (var aCar in (car as AdvancedCar).opt()) {
        aCar.initAdvanced(_state);
      }
      
      // The marker is hidden, but its transform is still read below for the camera position.
      startPosition.SetActive(false);

      camera.transform.position = startPosition.transform.position.with3(z: world.initialCameraZoom);

      car.finishTrigger.subscribe(_ => finish());

      //subscribe to car triggers
      car.carTrigger.subscribe(c => {
        var go = c.gameObject;
        if (go.activeSelf && c.CompareTag("coin")) {
          go.SetActive(false);
          coins++;
          var sound = worldLp.customCoinSound;
          if (sound) {
            sound.play(1);
          }
          else {
            AudioPlayer.play(coinAudio);
          }
        }
        else {
          var star = go.GetComponent<AchievementStar>();
          if (star) {
            achievementStars.value++;
            Destroy(star);
          }
        }
      });

      prevVelocity = Vector2.zero;

      //init collision sounds
      collisionSounds = new Dictionary<int, SoundInfo>();

      // Entries are keyed by sprite instance id; a repeated sprite keeps the last sound listed.
      foreach (var hitSound in worldLp.hitSoundData) {
        if (hitSound.sprite == null || hitSound.sound == null) {
          Log.error($"Hit Sound Data element is not set in [{worldLp.name}]");
        }
        else {
          var id = hitSound.sprite.GetInstanceID();
          collisionSounds[id] = hitSound.sound;
        }
      }

      car.collisions.subscribe(carCollision);
      //init drive sounds
      {
        var driveSounds = new Dictionary<int, ContinuousSoundPlayer>();
        Option<ContinuousSoundPlayer> prevSound = Option<ContinuousSoundPlayer>.None;

        foreach (var dataElem in worldLp.driveSoundData) {
          if (dataElem.sprite == null || dataElem.sound == null) {
            Log.error($"Drive Sound Data element is not set in [{worldLp.name}]");
          }
          else {
            var id = dataElem.sprite.GetInstanceID();

            // Each valid entry adds its own looping player to the car body, started only when a
            // wheel touches that sprite.
            var player = car.body.gameObject.AddComponent<ContinuousSoundPlayer>();
            player.init(dataElem.sound, false);

            driveSounds[id] = player;
          }
        }

        // Stops the previous surface sound and starts the one for the new sprite. A None touch or
        // an unlisted sprite leaves prevSound None, so nothing plays.
        car.wheelTouch.subscribe(opt => {
          foreach (var sound in prevSound) sound.stop();
          prevSound = opt.flatMap(spr => driveSounds.get(spr.GetInstanceID()).tap(sp => sp.playWithVolume(car.getCurrentSpeedRatio())));
        });

        // Keeps the surface sound's volume following the car's current speed ratio each fixed
        // step.
        car.onFixedUpdate.subscribe(_ => {
          if (prevSound.isSome) {
            prevSound.get.setVolume(car.getCurrentSpeedRatio());
          }
        });

        //Set Engine Audio
        if (car.disableCarAudio || carSprites.map(cs => cs.customAudio != null).getOrElse(false)) {
          carDriveAudio.Stop();
        }
        else if (Settings.soundsEnabled.value) {
          carDriveAudio.Play();
          carDriveAudio.outputAudioMixerGroup = worldLp.carAudioGroup;
        }
      }

      var finishLine = GameObject.Find("Level/Finish");
      if (finishLine != null) {
        finishLine.transform.localPosition = finishLine.transform.localPosition.with3(z: .1f);
      }
      
      foreach (var go in SceneExts.findObjectsOfTypeAll<Rigidbody2D>(SceneManager.GetActiveScene()))
        go.interpolation = RigidbodyInterpolation2D.Interpolate;
      
      // Plugins run after the car, UI and sounds are wired, so they can use all of them.
      foreach (var plugin in world.gameObject.GetComponents<BaseGamePlugin>()) {
        plugin.init(world, this, car);
      }

      // Set only after all wiring, so FixedUpdate and Update never see a half-built level.
      initialized = true;

      _instance.value = this.some();
      // Waiting callbacks fire once, then the list is cleared so a later init does not repeat
      // them.
      if (_onPlayScreenInitialized != null) {
        _onPlayScreenInitialized(this);
        _onPlayScreenInitialized = null;
      }

      return this;
    }

    public override bool disable(IScreen newScreen) {
      // A parental gate only freezes time and keeps this screen, which OnEnable later resumes.
      if (newScreen is ParentalGateScreen) {
        pause();
        return true;
      }
      
      if (playUI) {
        disable();
        Destroy(playUI.gameObject);
        initialized = false;
        _instance.value = Option<PlayScreen>.None;
      }
      //destroy props!
      SceneManager.LoadScene((int) SRScenes.Empty);
      return recordInHistory;
    }

    private void pause() {
      paused = true;
      stopTime.active = true;
    }

    void resume() {
      paused = false;
      stopTime.active = false;
    }

    public void OnEnable() {
      // Only undoes a pause made by disable for the parental gate.
      if (paused) {
        resume();
      }
    }

    private bool paused = false;

    public void lose() {
      if (_state.value != PlayState.PLAYING) return;

      _state.value = PlayState.LOST;

      levelEnded(false);
    }

    private void finish() {
      if (_state.value != PlayState.PLAYING) return;
      
      _state.value = PlayState.FINISHED;
      
      if (worldLp.finishSound) {
        // The finish sound's object is kept across scene loads so it can keep playing after
        // disable loads the empty scene.
        DontDestroyOnLoad(worldLp.finishSound.play(1).gameObject);
      }
      
      playUI.completedLevel(getLevelPlayTime());
      // FINISHED holds during the delay so that no lose can run; WON and the result then follow.
      ASync.WithDelay(finishDelaySeconds, () => {
        _state.value = PlayState.WON;
        levelEnded(true);
      }, this);
    }

    private void levelEnded(bool won) {
      carDriveAudio.Stop();

      float realTimeDiff = Time.realtimeSinceStartup - realStartTime;
      int frames = Time.frameCount - startFrame;
      // Average FPS over real time: 3000 frames in 60 seconds gives 50.
      float realFPS = frames / realTimeDiff;

      _finished.push(new LevelCompletedData(
        won: won,
        coins: coins,
        achievementStars: achievementStars.value,
        levelTime: getLevelPlayTime(),
        avgFPS: realFPS,
        advancedData: F.opt(car as AdvancedCar).map(
          adv => new LevelCompletedAdvancedData(
            adv.backflips.value, adv.frontflips.value, adv.perfectRun.value)),
        distance: distance,
        maxSpeed: world.carPhysics.maxSpeed,
        finishedPlace: finishedPlace
      ));
      // Reset after the push so a later run of the level starts with no place and zero distance.
      finishedPlace = F.none<FinishPlace>();
      distance = 0;
    }

    public void gotForce() {
      pauseShake = 5;
    }

    /// <summary>
    /// True for the six fixed steps that follow gotForce.
    /// </summary>
    public bool shakeIsPaused() {
      return pauseShake >= 0;
    }

    /// <summary>
    /// Finds a sound first from a SoundOnCarCollision on the other rigidbody, then from the sprite
    /// on the collider, then on the rigidbody, looked up in collisionSounds. It then limits how
    /// many copies can overlap.
    /// </summary>
    private void carCollision(Collision2D col) {
      SoundInfo sound = null;

      //check for RB first
      if (col.rigidbody && col.rigidbody.gameObject) {
        var t = col.rigidbody.gameObject.GetComponent<SoundOnCarCollision>();
        if (t) sound = t.sound;
      }

      if (sound == null) {
        Sprite source = null;
        //check for collider first
        if (col.collider && col.collider.gameObject) {
          source = getSpriteForSound(col.collider.gameObject);
        }
        if (!source) {
          if (col.rigidbody && col.rigidbody.gameObject) {
            source = getSpriteForSound(col.rigidbody.gameObject);
          }
        }
        if (!source) return;

        var sourceId = source.GetInstanceID();
        collisionSounds.TryGetValue(sourceId, out sound);
      }

      if (sound != null) {
        //bounciness!
        var rel = col.relativeVelocity.magnitude;
        var bounciness = col.collider.sharedMaterial ? col.collider.sharedMaterial.bounciness : 0;

        // Bouncy surfaces count as softer hits: a speed of 12 on bounciness .5 becomes 8.
        rel /= 1 + bounciness;

        // Softer hits make no sound at all.
        if (rel < 2) return;

        var soundId = sound.GetInstanceID();

        int activeSounds;
        activeCollisionSounds.TryGetValue(soundId, out activeSounds);

        //check sound limit pre-play
        bool shouldPlaySound = (rel < 8 && activeSounds < 1) || (rel >= 8 && activeSounds < 4);

        //if custom delay is set we want it more
        if (sound.customDelay) {
          shouldPlaySound = (rel < 8 && activeSounds < 1)
              || (rel >= 8 && activeSounds < sound.maxSimultaneousSounds);
        }

        //play sound
        if (shouldPlaySound) {
          var source = sound.play(1);

          // Soft hits are quieter in proportion: 4 plays at half volume.
          if (rel < 8)
            source.volume *= rel / 8f;

          activeSounds++;
          activeCollisionSounds[soundId] = activeSounds;

          var delay = 0.2f;
          if (sound.customDelay) {
            delay = sound.delayBetweenSounds;
          }

          // Frees the slot after 0.2 seconds, or after the sound's own delay, which sets how often
          // the sound can repeat.
          ASync.WithDelay(delay, () => { activeCollisionSounds[soundId]--; });
        }
      }
    }

    /// <summary>
    /// A SpriteRenderer's sprite comes first; SpriteSoundReference covers objects that have no
    /// rendered sprite.
    /// </summary>
    private static Sprite getSpriteForSound(GameObject go) {
      var sr = go.GetComponent<SpriteRenderer>();
      if (sr && sr.sprite) {
        return sr.sprite;
      }
      else {
        var soundRef = go.GetComponent<SpriteSoundReference>();
        if (soundRef) return soundRef.sprite;
      }

      return null;
    }

    public float soundEffectVolume(Vector3 position) {
      // Scales by distance using the level part's curve only when enabled; otherwise effects play
      // at full volume.
      if (world && worldLp.useSoundEffectPlayerDistance) {
        return ContinuousSoundInfo.calculateVolume(
          position, worldLp.soundDistanceCurve, worldLp.soundMaxDistance
        );
      }
      return 1;
    }

    public override bool handleBack() {
      // Lets the play UI handle back, for example closing its own panels, before the base screen
      // does.
      if (playUI) {
        return playUI.handleBack();
      }
      return base.handleBack();
    }
  }
}
