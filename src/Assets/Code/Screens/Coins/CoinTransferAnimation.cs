using Assets.Code.Sounds;
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using DG.Tweening;
using UnityEngine;

namespace Assets.Code.Screens.Coins {
  public static class CoinTransferAnimation {
    /// <summary>
    /// Sends count coins from the source to the target, one after another over the duration; each
    /// plays the sound as it lands and goes back to the pool.
    /// </summary>
    public static void spawnNewCoins(
      int count, Duration duration, Option<Audio> sound, Transform source, Pool<Transform> pool,
      Fn<Vector3> target
    ) {
      var seconds = duration.seconds;
      var flight = seconds / 2;
      for (var i = 0; i < count; i++) {
        var delay = count > 1 ? (seconds - flight) * i / (count - 1) : 0;
        ASync.WithDelay(delay, () => {
          var coin = pool.take();
          coin.position = source.position;
          coin.DOMove(target(), flight).OnComplete(() => {
            foreach (var s in sound) AudioPlayer.play(s);
            pool.release(coin);
          });
        });
      }
    }
  }
}
