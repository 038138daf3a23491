/*
 * Plain component bindings for the coin screens: button and text references, a dialog's list of
 * coin buttons, and a coin pool made on first use.
 */
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Components;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.Coins {
  /// <summary>Screens with a button that spends coins; the coin counter shows on them.</summary>
  public interface IHasBuyWithCoinsButton {
    UIClickForwarder buyWithCoins { get; }
  }

  public class BuyBoxButton : MonoBehaviour { }

  public class BuyCoinsButton : MonoBehaviour {
    public Text price, amount, freeAmount;
    public UIClickForwarder button;
  }

  public class BuyCoinsDialogBinding : MonoBehaviour {
    public List<BuyCoinsButton> buyCoinsButtons = new List<BuyCoinsButton>();
    public UIClickForwarder closeButton;
  }

  public class CoinTransferBinding : MonoBehaviour {
    public Text amount;
    public CoinPool coinPool;
    public Transform spinningShine;
  }

  public class CoinPool : MonoBehaviour {
    public Transform coinPrefab;
    Pool<Transform> _pool;
    /// <summary>
    /// The pool is built on first read from coinPrefab under this transform and then reused, so
    /// coinPrefab must be set before that read.
    /// </summary>
    public Pool<Transform> pool => _pool ?? (_pool = new Pool<Transform>(coinPrefab, transform));
  }
}
