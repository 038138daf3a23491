using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
  /// <summary>A network's offerwall and how it is opened.</summary>
  public class LorvarelOfferwall {
    public readonly AdNetwork network;
    /// <summary>When true the offerwall button takes the banner's place.</summary>
    public readonly bool moreExpensiveThanBanner;
    public readonly OfferwallFns fns;

    public LorvarelOfferwall(AdNetwork network, bool moreExpensiveThanBanner, OfferwallFns fns) {
      this.network = network;
      this.moreExpensiveThanBanner = moreExpensiveThanBanner;
      this.fns = fns;
    }
  }

  /// <summary>Either the game's own button opens the offerwall, or the SDK draws its own button.</summary>
  public abstract class OfferwallFns {
    public abstract void voidFold(Action<Button> button, Action<SDK> sdk);

    public sealed class Button : OfferwallFns {
      public readonly Action show;
      public Button(Action show) { this.show = show; }
      public override void voidFold(Action<Button> button, Action<SDK> sdk) => button(this);
    }

    public sealed class SDK : OfferwallFns {
      public readonly Action<bool> setEnabled;
      public SDK(Action<bool> setEnabled) { this.setEnabled = setEnabled; }
      public override void voidFold(Action<Button> button, Action<SDK> sdk) => sdk(this);
    }
  }

  /// <summary>The LORVAREL config's say on offerwalls: only the networks it lists may show one.</summary>
  public class LorvarelOfferwallOpts {
    public readonly ImmutableArray<AdNetwork> networks;
    public LorvarelOfferwallOpts(ImmutableArray<AdNetwork> networks) { this.networks = networks; }
    public bool shouldShowOfferwall(LorvarelOfferwall ow) => networks.Contains(ow.network);
  }

  /// <summary>The game's offerwall button, placed differently on the play screen and in the menus.</summary>
  public class OfferwallButtonPositions : MonoBehaviour {
    public Transform menuPosition, playPosition;

    public void setPosition(bool onPlayScreen) =>
      transform.position = (onPlayScreen ? playPosition : menuPosition).position;
  }

  public class OfferwallMoreExpensiveThanBanner {
    /// <summary>With the advanced maximum the offerwall counts as dearer than the banner.</summary>
    public readonly bool useAdvancedMaximum;
    public OfferwallMoreExpensiveThanBanner(bool useAdvancedMaximum) { this.useAdvancedMaximum = useAdvancedMaximum; }
  }

  /// <summary>Per screen: the networks whose offerwall is banned there, and how.</summary>
  public class ShowOfferwallScreenOpts {
    public enum BanMode { SDKHandled }

    public readonly Dictionary<AdNetwork, BanMode> bans;
    public ShowOfferwallScreenOpts(Dictionary<AdNetwork, BanMode> bans) { this.bans = bans; }
  }
}
