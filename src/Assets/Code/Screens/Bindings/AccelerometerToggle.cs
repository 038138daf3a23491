/*
 * Each instance is one button with a fixed choice. A click writes that choice into the
 * accelerometer setting, and the button shows as enabled only while the setting equals that
 * choice.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using UnityEngine;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;

namespace Assets.Code.Screens.Bindings {
    public class AccelerometerToggle : ToggleBinding, IMB_Start {
        public bool enablesAccelerometer;

        public void Start() {
            uiClick.subscribe(_ => Settings.accelerometerControls.value = enablesAccelerometer);
            // For example, with enablesAccelerometer false and the setting false, false ^ true
            // gives true, so this button shows as enabled.
            Settings.accelerometerControls.subscribeWhileAlive(
                this, b => setEnabled(b ^ !enablesAccelerometer)
            );
        }
    }
}
