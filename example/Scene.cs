// The example host's scenes: the objects of the main scene (blank placeholders where art would be),
// the level scenes and the empty scene, registered with the engine stand-in's SceneManager.
using System.Reflection;
using Assets.Code.Ads.GreedyGame;
using Assets.Code.Advanced;
using Assets.Code.Currency;
using Assets.Code.Daily;
using Assets.Code.GameType;
using Assets.Code.Init;
using Assets.Code.Models;
using Assets.Code.Pony;
using Assets.Code.Screens;
using Assets.Code.Screens.Bindings;
using Assets.Code.Screens.Coins;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.Forwarded;
using Assets.Code.Screens.Lottery;
using Assets.Code.Screens.PlayUI;
using Assets.Code.Screens.Unlock;
using Assets.Code.Sounds;
using Assets.Code.Spine;
using Assets.Code.Utils;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELLib.Components;
using Loading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example {
  /// <summary>
  /// Every object here is built with go, add or prefab, so its name becomes a path segment that
  /// GameObject.Find accepts. For example, the start screen's play button is "Canvas/Start/Play".
  /// Find only sees active objects, so a hidden screen's children can't be reached until the game
  /// shows that screen.
  /// </summary>
  public static class Scene {
    /// <summary>
    /// Each name gives one world in makeMain and one level scene per level number, here "Hills 1",
    /// "Hills 2", "Desert 1" and "Desert 2".
    /// </summary>
    public static readonly string[] worldNames = { "Hills", "Desert" };
    /// <summary>
    /// Used for the registered level scenes, each binding's numberOfLevels, its achievements array
    /// and each WorldData's level names. These must all agree so that every level name a world
    /// lists has a scene.
    /// </summary>
    public const int levelsPerWorld = 2;

    /// <summary>Registers the scenes ("Main" is index 0, "Empty" 1, then the levels) and makes the main
    /// scene's objects for the edition ("advanced", "pony" or "fkr"); the config URLs in the order tried,
    /// none: production URLs.</summary>
    public static Main build(string edition, params string[] configUrls) {
      // Registration order gives the indexes in the summary, so "Main" has to be registered first
      // and "Empty" second. The factory rebuilds the main scene each time it is loaded.
      SceneManager.register("Main", () => makeMain(edition, configUrls));
      // The empty scene creates no objects at all.
      SceneManager.register("Empty", () => { });
      // name is declared inside the loop body, so each lambda captures its own value rather than
      // the last one. Two worlds times two levels gives four scenes, which take indexes 2 to 5.
      foreach (var w in worldNames)
        for (var i = 1; i <= levelsPerWorld; i++) { var name = $"{w} {i}"; SceneManager.register(name, () => makeLevel(name)); }
      // makeMain is called directly here as well as from the registered factory, so the first main
      // scene exists as soon as build returns.
      return makeMain(edition, configUrls);
    }

    /// <summary>A level: the car starts at "Start Position", passes a coin and a star, and ends at "Finish".</summary>
    static void makeLevel(string name) {
      // The level root has no parent, so it sits at the top of the scene.
      var level = add<Level>("Level", null);
      // The level part is named after the scene, for example "Desert 2".
      level.worldBindingLp = new WorldBindingLevelPart { name = name };
      // go leaves the local position at zero, so the start is at x = 0 and the coin, star and
      // finish follow at 10, 20 and 30.
      go("Start Position", level);
      trigger("Coin", level, 10).tag = "coin";
      trigger("Star", level, 20).AddComponent<AchievementStar>();
      trigger("Finish", level, 30);
      // The coins edition races here: one racer waits past the finish, so the car comes 2nd.
      if (name.StartsWith("Hills")) {
        var racer = go("Racer", level);
        racer.tag = "RCRacer";
        racer.transform.localPosition = new Vector3(40, 0, 0);
      }
      // First levels such as "Hills 1" end here, and only names ending in " 2" go on to get a
      // hill.
      if (!name.EndsWith(" 2")) return;
      // Second levels: a flat hill that lays rows of coins along the way, ahead of the camera.
      var hill = add<HillCoins>("Hill", level);
      hill.generator = hill.gameObject.AddComponent<HillGeneratorBase>();
      // The chained assignment sets all three values to 0.
      hill.generator.yScale = hill.interval = hill.coinOffset = 0;
      hill.spacing = 2;
      hill.count = 5;
      // The coin prefab lives outside the scene, and its "Coin" child below carries the trigger
      // and the "coin" tag, so every copy made from it can be collected like the level's own coin.
      hill.coinPrefab = Host.prefab(new GameObject("Hill Coin"));
      trigger("Coin", hill.coinPrefab.transform, 0).tag = "coin";
    }

    static Main makeMain(string edition, string[] configUrls) {
      // Exactly one flag is true for each of the three edition names the summary lists.
      bool adv = edition == "advanced", pony = edition == "pony", fkr = edition == "fkr";
      var main = add<Main>("Main", null);
      var root = main.gameObject;
      // Anything other than "advanced" or "pony" falls through to the FKR data. The fkr flag is
      // checked separately everywhere else.
      var data = main.gameData = adv ? root.AddComponent<DataForGameTypeAdvanced>()
        : pony ? root.AddComponent<DataForGameTypePony>() : root.AddComponent<DataForGameTypeFKR>();
      main.configUrls = configUrls;
      main.greedyGameManager = root.AddComponent<GreedyGameLORVARELManager>();
      main.rateUs = root.AddComponent<RateUs>();
      main.background = add<SpriteRenderer>("Background", main);
      main.menuTerrain = add<Ferr2DT_PathTerrain>("Menu Terrain", main);
      main.backgroundAudio = add<AudioSource>("Music", main);
      var camera = add<Camera>("Camera", main);
      // Tagging the camera "MainCamera" is what makes Unity's Camera.main return it.
      camera.gameObject.tag = "MainCamera";

      // The canvas is a second root beside Main, and it holds every screen and the extra buttons.
      var sb = main.screens = add<ScreensBinding>("Canvas", null);
      var c = sb.transform;
      // The EventSystem goes on the canvas so that the UI can receive pointer input.
      c.gameObject.AddComponent<EventSystem>();
      sb.background = go("Background", c);

      // The host waits for this screen to become active before it reads any commands.
      var start = sb.start = screen<StartScreen>("Start", c);
      start.start = button("Play", start);
      start.playIcon = add<Image>("Play Icon", start);
      start.logoParent = go("Logo", start).transform;

      var ws = sb.worldSelect = screen<WorldSelectScreen>("World Select", c);
      ws.worldButtonPrefab = menuButton("World");
      ws.worldButtonsParent = go("Worlds", ws).transform;
      ws.buyAll = button("Buy All", ws);

      // The car select content is a prefab that is handed to a forwarder screen on the canvas. Its
      // buttons are placed under the prefab's own transform. The levels and results screens are
      // built the same way.
      var cars = prefab<CarSelectScreen>("Cars");
      cars.carButtonPrefab = menuButton("Car");
      cars.carButtonsParent = cars.transform;
      (sb.carSelect = screen<CarSelectScreenForwarder>("Car Select", c)).prefab = cars;

      var levels = adv ? prefab<LevelSelectScreenAdvanced>("Levels") : prefab<LevelSelectScreen>("Levels");
      levels.levelButtonPrefab = menuButton("Level");
      levels.levelButtonsParent = levels.transform;
      // Only the advanced screen type gets the fuel and level info panels.
      if (levels is LevelSelectScreenAdvanced la) fuelPanels(la);
      (sb.levelSelect = screen<LevelSelectScreenForwarder>("Level Select", c)).prefab = levels;

      var wu = sb.worldUnlock = screen<WorldUnlockScreen>("World Unlock", c);
      unlockScreen(wu);
      var cu = sb.carUnlock = screen<CarUnlockScreen>("Car Unlock", c);
      unlockScreen(cu);
      // Only the coins edition can unlock a world by video or by coins, and a car by coins. All
      // editions get the car unlock's chest image.
      if (fkr) {
        wu.watchVideo = button("Watch Video", wu);
        wu.buyWithCoins = button("Buy With Coins", wu);
        wu.coinPrice = add<Text>("Coin Price", wu);
        cu.buyWithCoins = button("Buy With Coins", cu);
        cu.coinPrice = add<Text>("Coin Price", cu);
      }
      cu.ChestImage = add<Image>("Chest", cu);

      sb.noAds = screen<NoAdsScreen>("No Ads", c);
      var play = sb.play = screen<PlayScreen>("Play", c);
      play.camera = camera;
      play.coinAudio = add<Audio>("Coin Sound", play);
      set(play, "carDriveAudio", add<AudioSource>("Engine Sound", play));
      set(play, "distanceText", add<Text>("Distance", play));

      var result = fkr ? prefab<LevelFinishedScreenWithCoins>("Result") : prefab<LevelFinishedScreen>("Result");
      // The pony edition's result screen has no "Car Select" button, while the other editions have
      // one.
      levelFinished(result, !pony);
      (sb.levelFinished = screen<LevelFinishedScreenForwarder>("Level Finished", c)).prefab = result;

      sb.loading = screen<LoadingScreen>("Loading", c);
      var gate = sb.parentalGate = screen<ParentalGateScreen>("Parental Gate", c);
      gate.question = add<Text>("Question", gate);
      gate.answers = new UIClickForwarder[3];
      gate.answerTexts = new Text[3];
      // Each answer's text is the "Label" child that button adds. Passing true to
      // GetComponentInChildren also searches inactive children.
      for (var i = 0; i < 3; i++) {
        gate.answers[i] = button($"Answer {i + 1}", gate);
        gate.answerTexts[i] = gate.answers[i].GetComponentInChildren<Text>(true);
      }
      var settings = sb.settings = screen<SettingsScreen>("Settings", c);
      settings.close = button("Close", settings);
      settings.redeemCode = button("Redeem", settings);
      settings.redeemField = add<InputField>("Code", settings);
      toggle<SoundToggle>("Sound", settings);
      toggle<MusicToggle>("Music", settings);
      // "Tilt" turns the accelerometer on, and "Touch" keeps enablesAccelerometer at its default.
      toggle<AccelerometerToggle>("Tilt", settings).enablesAccelerometer = true;
      toggle<AccelerometerToggle>("Touch", settings);

      var panel = main.additionalButtonsPanel = rect("Buttons", c);
      main.noAds = button("No Ads", panel);
      var offerwall = main.offerwall = add<OfferwallButtonPositions>("Offerwall", panel);
      offerwall.menuPosition = go("Offerwall Menu Position", panel).transform;
      offerwall.playPosition = go("Offerwall Play Position", panel).transform;
      main.dialogParent = go("Dialogs", c).transform;
      main.dialogPrefab = dialog();

      data.gamePrefabs.backButton = prefab<RectTransform>("Back");
      data.gamePrefabs.settingsButton = prefab<RectTransform>("Settings");
      data.gamePrefabs.menuCameraPosition = new Vector3(0, 0, -10);
      // Prices are in euro cents, so 499 means 4.99 and 199 means 1.99.
      data.gameIAPs.unlockAll = iap("unlock_all", 499);
      data.gameIAPs.noAds = iap("no_ads", 199);
      BaseCar car = adv ? prefab<AdvancedCar>("Car") : prefab<Car>("Car");
      // The car prefab needs a Rigidbody2D for its body and a collider to hit the ground with.
      car.body = car.gameObject.AddComponent<Rigidbody2D>();
      car.gameObject.AddComponent<BoxCollider2D>();
      // The fuel edition keeps the level select screen of its first world, so it has only that world.
      data.worlds = new WorldData[adv ? 1 : worldNames.Length];
      // Each world gets its own controls prefab. Advanced uses AdvancedPlayUI for every world. The
      // coins edition uses RCPlayUI for Hills and TankPlayUI for Desert. Pony uses StandardPlayUI
      // for Hills and FirefighterPlayUI for Desert.
      for (var i = 0; i < data.worlds.Length; i++) data.worlds[i] = world(worldNames[i], i == 0, car, playUI(
        adv ? typeof(AdvancedPlayUI) : fkr ? (i == 0 ? typeof(RCPlayUI) : typeof(TankPlayUI))
        : i == 1 ? typeof(FirefighterPlayUI) : typeof(StandardPlayUI)));

      if (data is DataForGameTypeAdvanced a) a.refillFuel = iap("refill_fuel", 99);
      if (data is DataForGameTypePony p) p.ponyScreenPrefab = ponyScreen();
      if (data is DataForGameTypeFKR f) {
        currency(f.currencyModule, c, panel, root);
        f.voiceOverSounds = new VoiceOverSounds();
        // Each public field of VoiceOverSounds gets a SoundInfo object named after it under Main,
        // with a two-second clip. This only works while every such field can hold a SoundInfo,
        // because SetValue throws otherwise.
        foreach (var field in typeof(VoiceOverSounds).GetFields()) {
          var sound = add<SoundInfo>(field.Name, main);
          sound.clip = new AudioClip { length = 2 };
          field.SetValue(f.voiceOverSounds, sound);
        }
      }
      return main;
    }

    static WorldData world(string name, bool unlocked, BaseCar car, PlayUI ui) {
      // The binding prefab takes the world's name, and the car physics prefab is shared by every
      // world.
      var binding = prefab<WorldBinding>(name);
      binding.numberOfLevels = levelsPerWorld;
      binding.carPhysics = car;
      binding.playUIPrefab = ui;
      binding.achievements = new WorldBinding.LevelAchievements[levelsPerWorld];
      // Every level gets the same two achievements: one star, and a time of 10.
      for (var i = 0; i < levelsPerWorld; i++) binding.achievements[i] = new WorldBinding.LevelAchievements {
        achievement1 = { type = WorldBinding.AchievementType.Stars, amount = 1 },
        achievement2 = { type = WorldBinding.AchievementType.Time, amount = 10 }
      };
      var data = new WorldData { binding = binding, unlocked = unlocked, levels = new string[levelsPerWorld], cars = new CarData[2] };
      // Level names are built the same way as the registered scene names, for example "Desert 1"
      // and "Desert 2".
      for (var i = 0; i < levelsPerWorld; i++) data.levels[i] = $"{name} {i + 1}";
      // Each world has two cars, and only the first is unlocked. For "Hills", the second car's sku
      // is "hills_car_2" at 99 cents, and its sprites prefab is named "Hills Car 2".
      for (var i = 0; i < 2; i++) {
        var sprites = prefab<CarSprites>($"{name} Car {i + 1}");
        sprites.carSelectSound = sprites.gameObject.AddComponent<SoundInfo>();
        data.cars[i] = new CarData { prefab = sprites, unlocked = i == 0, iap = iap($"{name.ToLower()}_car_{i + 1}", 99) };
      }
      return data;
    }

    static PlayUI playUI(System.Type type) {
      // The type must derive from StandardPlayUI, or the cast throws InvalidCastException.
      var ui = (StandardPlayUI) Host.prefab(new GameObject("Controls")).AddComponent(type);
      var t = ui.controls = ui.transform;
      ui.gas = add<HoldButton>("Gas", t);
      ui.goButtonImage = ui.gas.gameObject.AddComponent<Image>();
      ui.brake = add<HoldButton>("Brake", t);
      ui.healthText = add<Text>("Health", t);
      if (ui is AdvancedPlayUI a) {
        a.pauseButton = button("Pause", t).gameObject;
        a.pausePanel = add<AdvancedPausePanelBinding>("Pause Panel", t);
        // Each public field of the pause panel binding gets a child named after it with the first
        // letter raised, so a field named foo becomes a child "Foo". Every field must accept a
        // GameObject, and no field name may be empty.
        foreach (var f in typeof(AdvancedPausePanelBinding).GetFields())
          f.SetValue(a.pausePanel, go(char.ToUpper(f.Name[0]) + f.Name.Substring(1), a.pausePanel));
        a.achievement1Text = add<Text>("Achievement 1", t);
        a.achievement2Text = add<Text>("Achievement 2", t);
        a.starsText = add<Text>("Stars", t);
      }
      // Whichever of the chosen types derive from ActionPlayUI also get an action button and a
      // particle effect prefab.
      if (ui is ActionPlayUI action) {
        action.action = add<HoldButton>("Action", t);
        action.effectPrefab = prefab<ParticleSystem>("Effect");
      }
      return ui;
    }

    /// <summary>The fuel edition's level info and refill panels.</summary>
    static void fuelPanels(LevelSelectScreenAdvanced s) {
      s.fuelText = add<Text>("Fuel", s);
      var refill = s.refillPanel = add<GasRefillPanelBinding>("Refill", s);
      refill.timeUntilRefill = add<Text>("Time", refill);
      refill.freeRefill = button("Free Refill", refill);
      refill.buyRefill = button("Buy Refill", refill);
      refill.watchVideo = button("Watch Video", refill);
      refill.closeButton = button("Close", refill).gameObject;
      var info = s.levelInfoPanel = add<LevelInfoPanelBinding>("Level Info", s);
      // One icon set is shared by all four rows. Its icons array starts empty, so iconByType
      // returns null for every type until icons are added.
      var icons = info.gameObject.AddComponent<AchievementIcons>();
      info.levelName = add<Text>("Name", info);
      // The local function builds one achievement row with its text, check mark, icon and the
      // shared icon set.
      AchievementInfoBinding row(int i) {
        var r = add<AchievementInfoBinding>($"Achievement {i}", info);
        r.text = add<Text>("Text", r);
        r.checkActive = go("Check", r);
        r.icon = add<Image>("Icon", r);
        r.iconPack = icons;
        return r;
      }
      info.achievement1 = row(1); info.achievement2 = row(2); info.achievement3 = row(3); info.achievement4 = row(4);
      info.playButton = button("Play", info).gameObject;
      info.closeButton = button("Close", info).gameObject;
    }

    /// <summary>A settings toggle with its "On" and "Off" marks.</summary>
    static T toggle<T>(string name, Component parent) where T : ToggleBinding {
      var t = add<T>(name, parent);
      t.whenEnabled = go("On", t);
      t.whenDisabled = go("Off", t);
      return t;
    }

    static void unlockScreen(ItemUnlockScreen s) {
      // "Buy All" here is a bare RectTransform, not a clickable button.
      s.buy = button("Buy", s);
      s.price = add<Text>("Price", s);
      s.buyAll = rect("Buy All", s);
    }

    static void levelFinished(LevelFinishedScreen s, bool carSelect) {
      var t = s;
      s.title = add<Text>("Title", t);
      s.levelText = add<Text>("Level Number", t);
      s.timeText = add<Text>("Time", t);
      s.coinsText = add<Text>("Coins", t);
      s.next = button("Next", t);
      s.restart = button("Restart", t);
      s.home = button("Home", t);
      if (carSelect) s.carSelect = button("Car Select", t);
      // Three star objects are created, one for each possible star on the result screen.
      s.stars = new[] { go("Star 1", t), go("Star 2", t), go("Star 3", t) };
      if (s is LevelFinishedScreenWithCoins wc) {
        var box = wc.winningsBox = add<WinningBoxRc>("Reward Box", t);
        // The race trophies' coin multipliers for places 1 to 3.
        object trophies = new WinningBoxRc.Trophies();
        // The trophies and each trophy are held as object so that set writes into the same
        // instance that is stored afterwards. If these types are structs, a typed local would be
        // copied when boxed and the write would be lost. That is also why each multiplier is set
        // before its trophy is stored, and the trophies before they go into the box. First place
        // multiplies the coins by 3, second by 2 and third by 1.
        foreach (var (place, multiplier) in new[] { ("_first", 3), ("_second", 2), ("_third", 1) }) {
          object trophy = new WinningBoxRc.TrophyData();
          set(trophy, "_multiplier", multiplier);
          set(trophies, place, trophy);
        }
        set(box, "_trophies", trophies);
        box.box = button("Open", box);
        box.doubleCoins = button("Double Coins", box);
        box.coinAmountText = add<Text>("Amount", box);
      }
    }

    /// <summary>
    /// The dialog's button texts are the "Label" children that button adds, and each button also
    /// gets its own image.
    /// </summary>
    static ModalDialog dialog() {
      var d = prefab<ModalDialog>("Dialog");
      d.text = add<Text>("Text", d);
      d.button1 = button("Button 1", d);
      d.button2 = button("Button 2", d);
      d.button1Text = d.button1.GetComponentInChildren<Text>(true);
      d.button2Text = d.button2.GetComponentInChildren<Text>(true);
      d.button1Image = d.button1.gameObject.AddComponent<Image>();
      d.button2Image = d.button2.gameObject.AddComponent<Image>();
      return d;
    }

    static PonyCustomizeScreen ponyScreen() {
      var s = prefab<PonyCustomizeScreen>("Customize");
      // The second item, "Wings", is locked behind premium. The first item keeps the default lock
      // type.
      s.items = new[] {
        new PonyCustomizeScreen.Item { name = "Hat", atlasRegion = "hat" },
        new PonyCustomizeScreen.Item { name = "Wings", atlasRegion = "wings", lockType = PonyItemButton.LockType.GET_PREMIUM }
      };
      s.colors = new[] { new PonyCustomizeScreen.ColorData { index = 1 }, new PonyCustomizeScreen.ColorData { index = 2 } };
      var b = s.itemButtonPrefab = prefab<PonyItemButton>("Item");
      b.atlasRenderer = add<SpineAtlasRenderer>("Icon", b);
      b.equippedImage = go("Equipped", b);
      b.getFreeImage = go("Get Free", b);
      b.getPremiumImage = go("Get Premium", b);
      s.itemsParent = go("Items", s).transform;
      s.play = button("Play", s);
      s.buyAll = button("Buy All", s);
      return s;
    }

    /// <summary>The coins edition's screens, coin counter, box button and coin packs.</summary>
    static void currency(CurrencyModule m, Component c, Component panel, GameObject root) {
      (m.lotteryScreen = screen<LotteryScreen>("Lottery", c)).prizeText = add<Text>("Prize", m.lotteryScreen);

      var buyCoins = m.buyCoinsScreen = screen<BuyCoinsScreen>("Buy Coins", c);
      var dlg = add<BuyCoinsDialogBinding>("Dialog", buyCoins);
      dlg.closeButton = button("Close", dlg);
      var pack = add<BuyCoinsButton>("Pack 1", dlg);
      // The pack's click target is a forwarder on the pack object itself, not a child.
      pack.button = pack.gameObject.AddComponent<UIClickForwarder>();
      pack.price = add<Text>("Price", pack);
      pack.amount = add<Text>("Amount", pack);
      pack.freeAmount = add<Text>("Free Amount", pack);
      // The dialog lists only this one pack.
      dlg.buyCoinsButtons.Add(pack);
      var transfer = add<CoinTransferBinding>("Transfer", buyCoins);
      transfer.amount = add<Text>("Amount", transfer);
      transfer.spinningShine = go("Shine", transfer).transform;
      transfer.coinPool = add<CoinPool>("Coins", transfer);
      transfer.coinPool.coinPrefab = Host.prefab(new GameObject("Coin")).transform;
      set(buyCoins, "buyCoinsDialog", dlg);
      set(buyCoins, "coinTransferBinding", transfer);
      set(buyCoins, "noAdsObjectsToDisable", new GameObject[0]);
      // The coin amount is a private field, so it is set through reflection: 1000 coins for 199
      // cents.
      var coins = new IAPWithAmountAndExtraAmount { androidSku = "coins_1000", priceEuroCents = 199 };
      set(coins, "_amount", 1000);
      m.iapCoins.Add(coins);

      var buyBox = m.buyBoxScreen = screen<BuyBoxScreen>("Buy Box", c);
      buyBox.box = go("Box", buyBox).transform;
      buyBox.buy = button("Buy", buyBox);
      buyBox.price = add<Text>("Price", buyBox);
      buyBox.freeLabel = go("Free", buyBox);
      (m.dailyRewards = screen<DailyRewards>("Daily Rewards", c)).collectButton = button("Collect", m.dailyRewards);

      var view = m.gameCoinsView = add<GameCoinsView>("Coin Counter", c);
      view.coinsText = add<Text>("Text", view);
      view.coinIcon = rect("Icon", view);
      view.buyCoinsButton = button("Buy Coins", view);
      // The box button goes into the extra buttons panel, next to "No Ads" and the offerwall.
      m.buyBoxButton = add<BuyBoxButton>("Box Button", panel);
      (m.coinCollectSound = root.AddComponent<Audio>()).clip = new AudioClip { length = 1 };
    }

    static IAP iap(string sku, int priceEuroCents) => new IAP { androidSku = sku, priceEuroCents = priceEuroCents };

    static GameObject go(string name, Component parent) {
      var g = new GameObject(name);
      // A null parent leaves the object at the scene root. Passing false keeps the new object's
      // local position at zero under its parent.
      if (parent) g.transform.SetParent(parent.transform, false);
      return g;
    }

    static RectTransform rect(string name, Component parent) => go(name, parent).AddComponent<RectTransform>();

    static T add<T>(string name, Component parent) where T : Component => go(name, parent).AddComponent<T>();

    /// <summary>Screens are saved hidden, but for the loading screen; the game shows them.</summary>
    static T screen<T>(string name, Component parent) where T : Screen {
      var s = add<T>(name, parent);
      // Only the loading screen starts active. Every other screen starts hidden until the game
      // shows it.
      s.gameObject.SetActive(s is LoadingScreen);
      return s;
    }

    static GameObject trigger(string name, Component parent, float x) {
      var g = go(name, parent);
      g.transform.localPosition = new Vector3(x, 0, 0);
      // The collider is a trigger, so the car passes through the object and a trigger event is
      // raised instead of a collision.
      g.AddComponent<BoxCollider2D>().isTrigger = true;
      return g;
    }

    /// <summary>A clickable object with a "Label" text showing its name.</summary>
    static UIClickForwarder button(string name, Component parent) {
      var b = add<UIClickForwarder>(name, parent);
      // The label repeats the button's name, so the host's show command lists it next to the
      // button's path.
      add<Text>("Label", b).text = name;
      return b;
    }

    /// <summary>Prefab of the world, car and level buttons: a label and a "Lock" mark.</summary>
    static UIClickForwarder menuButton(string name) {
      var b = prefab<UIClickForwarder>(name);
      // Unlike button, the label text is left unset here.
      add<Text>("Label", b);
      go("Lock", b);
      return b;
    }

    /// <summary>An asset outside the scene (Instantiate gives live copies).</summary>
    static T prefab<T>(string name) where T : Component => Host.prefab(new GameObject(name)).AddComponent<T>();

    /// <summary>A private serialized field, as the scene file sets it.</summary>
    static void set(object o, string field, object value) {
      // GetField with NonPublic does not return a base class's private fields, so the loop climbs
      // the base types until the field is found. A name that no type in the chain declares ends
      // with t as null, and the loop then throws.
      var t = o.GetType();
      while (t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic) == null) t = t.BaseType;
      t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(o, value);
    }
  }
}
