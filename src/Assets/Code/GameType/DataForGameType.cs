using System;
using Assets.Code.Models;
using com.beltelor.LORVARELGame.Purchases;
using UnityEngine;

namespace Assets.Code.GameType {
  /// <summary>
  /// Scene data of one edition: the worlds with their level scenes and cars, the menu prefabs,
  /// the background and music, and the store items.
  /// </summary>
  public class DataForGameType : MonoBehaviour {
    public GameObject logoUiPrefab;
    public GamePrefabs gamePrefabs = new GamePrefabs();
    public WorldData[] worlds = new WorldData[0];
    public Sprite background;
    public AudioClip backgroundMusic;
    public GameIAPs gameIAPs = new GameIAPs();
  }

  [Serializable]
  public class GamePrefabs {
    public RectTransform backButton, settingsButton;
    public Vector3 menuCameraPosition;
  }

  /// <summary>A world: its binding, the scene name of each level in order, and its cars.</summary>
  [Serializable]
  public class WorldData {
    public Assets.Code.Screens.WorldBinding binding;
    public string[] levels = new string[0];
    public CarData[] cars = new CarData[0];
    /// <summary>Open from the start; the others open with the whole game, coins or a video.</summary>
    public bool unlocked;
  }

  [Serializable]
  public class CarData {
    public CarSprites prefab;
    public bool unlocked;
    public IAP iap;
  }
}
