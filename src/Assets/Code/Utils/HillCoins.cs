/*
 * Spawns coins along the hill curve ahead of the main camera, one batch at a time. Each batch
 * holds count coins placed spacing apart, starting interval past the previous batch, and raised
 * coinOffset above the scaled hill height.
 */
using UnityEngine;

namespace Assets.Code.Utils {
  public class HillCoins : MonoBehaviour {
    public HillGeneratorBase generator;
    public GameObject coinPrefab;
    public float interval = 100, spacing = 10, count = 10, coinOffset = 10;

    private float lastGenerated = 0;
    static float frameSize = 100f;

    public void Start() {}

    public void FixedUpdate() {
      var cam = Camera.main;
      if (cam == null) return;
      var camPos = cam.transform.position.x;
      // With the defaults, the first batch spawns once the camera x exceeds -100. It covers x from
      // 110 to 200 and sets lastGenerated to 200, so the next batch waits until the camera passes
      // 100.
      if (camPos > lastGenerated - frameSize) {
        var genPosX = lastGenerated + interval;
        for (var i = 0; i < count; i++) {
          genPosX += spacing;
          putCoin(new Vector2(genPosX, generator.hillFunctionScaled(genPosX) + coinOffset));
        }
        lastGenerated = genPosX;
      }
    }

    private void putCoin(Vector2 pos) {
      var spawnedCoin = Instantiate(coinPrefab);
      spawnedCoin.transform.position = pos;
    }
  }
}
