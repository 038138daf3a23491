/*
 * Each click inverts the sound setting. The subscription then mirrors the setting's current value
 * into the toggle's enabled and disabled objects.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using UnityEngine;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;

namespace Assets.Code.Screens.Bindings {
    public class SoundToggle : ToggleBinding, IMB_Start {
        public void Start() {
            uiClick.subscribe(_ => Settings.soundsEnabled.value = !Settings.soundsEnabled.value);
            Settings.soundsEnabled.subscribeWhileAlive(this, setEnabled);
        }
    }
}
