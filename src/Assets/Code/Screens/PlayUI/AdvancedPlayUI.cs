/*
 * init fills the achievement texts, follows the star count, plays the backflip effect when the
 * car's backflip count is positive, wires the pause panel and starts unpaused. Pausing shows the
 * panel and sets Time.timeScale to 0. Resume, restart and home all unpause. The sound, music and
 * control buttons write the shared Settings values, and show keeps each pair of on/off markers in
 * step with its setting.
 */
using Assets.Code.Advanced;
using Assets.Code.Screens.Bindings;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.PlayUI {
  /// <summary>
  /// Fuel edition: the level's achievements, stars and flips while driving, and a pause panel
  /// (resume, restart, home, sound, music, tilt or touch) that stops time; back toggles it.
  /// </summary>
  public class AdvancedPlayUI : StandardPlayUI {
    public GameObject pauseButton;
    public AdvancedPausePanelBinding pausePanel;
    public Text achievement1Text, achievement2Text, starsText;
    public BackflipEffectBinding backflipEffect;

    public GameObject pausePanelRestart => pausePanel.restart;
    public GameObject pausePanelHome => pausePanel.home;
    public bool paused => pausePanel.gameObject.activeSelf;

    public void init(PlayScreen playScreen, AdvancedCar car, WorldBinding.LevelAchievements achievements) {
      var p = pausePanel;
      achievement1Text.text = achievements.achievement1.description();
      achievement2Text.text = achievements.achievement2.description();
      playScreen.achievementStars.subscribeWhileAlive(this, s => starsText.text = s.ToString());
      car.backflips.subscribeWhileAlive(this, n => { if (n > 0 && backflipEffect) backflipEffect.runAnimations(); });

      pauseButton.uiClick().subscribe(_ => setPaused(true));
      // Restart and home also unpause, so the next screen does not start with time stopped.
      foreach (var b in new[] { p.resume, p.restart, p.home }) b.uiClick().subscribe(_ => setPaused(false));
      p.sound.uiClick().subscribe(_ => Settings.soundsEnabled.value = !Settings.soundsEnabled.value);
      p.music.uiClick().subscribe(_ => Settings.musicEnabled.value = !Settings.musicEnabled.value);
      // Tilt and touch set a fixed value rather than toggling, so pressing the current choice
      // changes nothing.
      p.tilt.uiClick().subscribe(_ => Settings.accelerometerControls.value = true);
      p.touch.uiClick().subscribe(_ => Settings.accelerometerControls.value = false);
      show(Settings.soundsEnabled, p.soundOn, p.soundOff);
      show(Settings.musicEnabled, p.musicOn, p.musicOff);
      show(Settings.accelerometerControls, p.tiltCheck, p.touchCheck);
      p.gameObject.SetActive(false);
    }

    void show(IRxVal<bool> setting, GameObject on, GameObject off) =>
      setting.subscribeWhileAlive(this, v => { on.SetActive(v); off.SetActive(!v); });

    void setPaused(bool pause) {
      pausePanel.gameObject.SetActive(pause);
      Time.timeScale = pause ? 0 : 1;
    }

    /// <summary>
    /// timeScale is global, so normal time is restored if this UI is destroyed while paused.
    /// </summary>
    void OnDestroy() { if (paused) Time.timeScale = 1; }

    public override bool handleBack() {
      setPaused(!paused);
      // Back is always handled: it opens the panel when closed and closes it when open.
      return true;
    }
  }
}
