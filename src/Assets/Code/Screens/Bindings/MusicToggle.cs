/*
 * Flips the music setting on each click. The toggle's enabled and disabled objects follow the
 * setting's value whenever it changes.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using UnityEngine;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;

namespace Assets.Code.Screens.Bindings {
    public class MusicToggle : ToggleBinding, IMB_Start {
        public void Start() {
            uiClick.subscribe(_ => Settings.musicEnabled.value = !Settings.musicEnabled.value);
            Settings.musicEnabled.subscribeWhileAlive(this, setEnabled);
        }
    }
}
