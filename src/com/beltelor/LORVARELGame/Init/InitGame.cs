/*
 * Holds the analytics stub and the small containers for configs that are read synchronously.
 * RocqAnalytics.instance is always the no-op implementation, so calling initialize on it only
 * writes a debug log line. ImmediateConfigsData carries one value for the common config and one
 * for the game config. It can map both values or enumerate them. ImmediateConfigs holds the two
 * parsed configs, and ImmediateConfigData pairs a log name with its URL list and a CfgVer.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Analytics;
using Assets.Code.Configuration;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Gui.error;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Httpx;
using com.beltelor.LORVARELLib.Ads;
using com.beltelor.LORVARELLib.Android;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Utilities;
using UnityEngine;

namespace com.beltelor.LORVARELGame.Init {
  /// <summary>
  /// The instance is created once in the static initializer and never replaced, so every caller
  /// shares the same no-op object.
  /// </summary>
  public static class RocqAnalytics { public static readonly IRocqAnalytics instance = new RocqAnalyticsNoOp(); }

  public class RocqAnalyticsNoOp : IRocqAnalytics {
    public void initialize() {
      if (Log.isDebug) Log.rdebug("Not initializing Rocq, not enabled or not building for Android.");
    }
  }

  /// <summary>Configs loaded either synchronously from cache or assets.</summary>
  public class ImmediateConfigsData<A> : IEnumerable<A> {
    public readonly A gameCommon;
    public readonly A game;

    public ImmediateConfigsData(A gameCommon, A game) {
      this.gameCommon = gameCommon;
      this.game = game;
    }

    /// <summary>
    /// Arguments are evaluated left to right, so mapper runs on gameCommon before game; a mapper
    /// with side effects sees them in that order.
    /// </summary>
    public ImmediateConfigsData<B> map<B>(Fn<A, B> mapper) => new ImmediateConfigsData<B>(
      mapper(gameCommon), mapper(game)
    );

    /// <summary>
    /// Yields exactly two items, gameCommon then game, so a foreach over the data covers both
    /// configs in the same order that map uses.
    /// </summary>
    public IEnumerator<A> GetEnumerator() {
      yield return gameCommon;
      yield return game;
    }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
  }

  public class ImmediateConfigs<GameCfg> {
    public readonly GameConfigCommon gameCommon;
    public readonly GameCfg game;

    public ImmediateConfigs(GameConfigCommon gameCommon, GameCfg game) {
      this.gameCommon = gameCommon;
      this.game = game;
    }
  }

  /// <summary>
  /// name - used for logging.
  /// urls - url priority order in which to try to update the config from.
  /// </summary>
  public struct ImmediateConfigData {
    public readonly string name;
    public readonly ImmutableArray<string> urls;
    public readonly CfgVer cfgVer;

    public ImmediateConfigData(
      string name, ImmutableArray<string> urls, CfgVer cfgVer
    ) {
      this.name = name;
      this.urls = urls;
      this.cfgVer = cfgVer;
    }
  }
}
