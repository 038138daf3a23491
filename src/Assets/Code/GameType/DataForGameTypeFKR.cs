/*
 * Scene data for the FKR edition: the base data plus coins, loot boxes and voice-over. Main reads
 * currencyModule to build the coin model and to wire up the lottery, buy-coins and buy-box
 * screens, the coin counter and daily rewards. It also adds iapCoins to the store catalogue.
 */
using System;
using System.Collections.Generic;
using Assets.Code.Configuration;
using Assets.Code.Currency;
using Assets.Code.Daily;
using Assets.Code.Screens.Coins;
using Assets.Code.Screens.Lottery;
using Assets.Code.Sounds;
using Assets.Code.Utils;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELLib.Functional;

namespace Assets.Code.GameType {
  public class DataForGameTypeFKR : DataForGameType {
    public CurrencyModule currencyModule = new CurrencyModule();
    /// <summary>
    /// This may be left unset in the scene; voiceOver turns that case into None.
    /// </summary>
    public VoiceOverSounds voiceOverSounds;

    /// <summary>Some when the edition has voice-over sounds set.</summary>
    public Option<VoiceOverSounds> voiceOver => F.opt(voiceOverSounds);
  }

  /// <summary>The coin and loot box part of the scene and the coin packs on sale.</summary>
  [Serializable]
  public class CurrencyModule {
    public LotteryScreen lotteryScreen;
    public BuyCoinsScreen buyCoinsScreen;
    public BuyBoxScreen buyBoxScreen;
    public BuyBoxButton buyBoxButton;
    public GameCoinsView gameCoinsView;
    public DailyRewards dailyRewards;
    public Audio coinCollectSound;
    /// <summary>
    /// Main's catalogue adds every entry next to the base items, so each pack is offered to the
    /// billing store.
    /// </summary>
    public List<IAPWithAmountAndExtraAmount> iapCoins = new List<IAPWithAmountAndExtraAmount>();
  }

  [Serializable]
  public class VoiceOverSounds {
    public SoundInfo startScreenSound, carScreenSound, levelScreenSound, levelSelectedSound,
      boxShownSound, coinsCountedSound, wonCarSound, wonCoinsSound;
  }
}
