/*
 * Holds scene references to the built-in screens and the background. init gathers them, along with
 * any extra screens, into allScreens and deactivates them all.
 */
using System;
using System.Collections.Generic;
using Assets.Code.Common;
using Assets.Code.Init;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.Forwarded;
using Assets.Code.Screens.Unlock;
using LevelFinished;
using Loading;
using com.beltelor.LORVARELLib.Components;
using Play;
using UnityEngine;

namespace Assets.Code.Screens {
    public class ScreensBinding : MonoBehaviour {
        // @formatter:off
        public StartScreen start;
        public CarSelectScreenForwarder carSelect;
        public LevelSelectScreenForwarder levelSelect;
        public WorldSelectScreen worldSelect;
        public WorldUnlockScreen worldUnlock;
        public CarUnlockScreen carUnlock;
        public NoAdsScreen noAds;
        public PlayScreen play;
        public LevelFinishedScreenForwarder levelFinished;
        public LoadingScreen loading;
        public ParentalGateScreen parentalGate;
        public SettingsScreen settings;

        public GameObject background;
        // @formatter:on

        [NonSerialized]
        public Screen[] allScreens;

        /// <summary>
        /// Must run before the ScreenController is built, because its constructor iterates
        /// allScreens.
        /// </summary>
        public void init(IEnumerable<Screen> additionalScreens) { 
            var screens = new List<Screen> {
                start, carSelect, levelSelect, worldSelect, worldUnlock, 
                noAds, play, levelFinished, loading, parentalGate, settings,
                carUnlock
            };
            foreach (var screen in additionalScreens) {
                // Extra screens are parented beside start, keeping their local transform.
                screen.transform.SetParent(start.transform.parent, false);
                // Each extra screen moves to sibling index 1, so with two extras the later one
                // ends up before the earlier.
                screen.transform.SetSiblingIndex(1);
                screens.Add(screen);
            }
            allScreens = screens.ToArray();
            // All screens start inactive; the controller then turns on the loading screen itself.
            foreach (var screen in allScreens) screen.gameObject.SetActive(false);
        }
    }
}
