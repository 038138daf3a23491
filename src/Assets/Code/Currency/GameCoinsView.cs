using System.Collections;
using Assets.Code.Models;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Currency {
  /// <summary>The coin counter: counts up or down to the model's shown coins; its button asks for more.</summary>
  public class GameCoinsView : MonoBehaviour {
    public Text coinsText;
    public RectTransform coinIcon;
    public UIClickForwarder buyCoinsButton;
    public float countSeconds = .5f;

    GameCoinsModel model;
    IRxRef<int> shown;
    Coroutine counting;

    public IObservable<Unit> onBuyCoinsClicked => buyCoinsButton.onClick;
    /// <summary>Where flying coins land.</summary>
    public Vector3 iconPosition => coinIcon.position;

    public GameCoinsView init(GameCoinsModel model) {
      this.model = model;
      shown = RxRef.a(model.viewCoins);
      shown.subscribe(v => coinsText.text = v.ToString());
      model.viewCoinsRx.subscribe(v => {
        if (counting != null) StopCoroutine(counting);
        counting = null;
        if (gameObject.activeInHierarchy) counting = StartCoroutine(tweenCoins(shown, v, countSeconds.seconds()));
        else shown.value = v;
      });
      return this;
    }

    /// <summary>A count cut short by hiding the counter ends at once.</summary>
    public void OnDisable() {
      if (model != null) shown.value = model.viewCoins;
    }

    /// <summary>Moves current to target evenly over the duration, one step per frame.</summary>
    public static IEnumerator tweenCoins(IRxRef<int> current, int target, Duration duration) {
      var from = current.value;
      var total = duration.seconds;
      for (var t = 0f; t < total; t += Time.deltaTime) {
        current.value = Mathf.RoundToInt(Mathf.Lerp(from, target, t / total));
        yield return null;
      }
      current.value = target;
    }
  }

  /// <summary>Shows the car won from a box.</summary>
  public class CarButtonWon : MonoBehaviour {
    public Transform carHolder;
    CarSprites shown;

    public void show(CarsSkinModel car) {
      if (shown) Destroy(shown.gameObject);
      shown = Instantiate(car.prefab, carHolder);
    }
  }
}
