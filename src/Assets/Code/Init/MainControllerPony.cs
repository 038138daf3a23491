/*
 * Sets up the pony game type through the same three-stage factory chain as the other controller,
 * with pony-specific screen and purchase parts. Ads come first and need no inputs. Screens are
 * built from the selected world plus the ads part, and purchases from the finished screens part.
 * Unlike the advanced controller, the screens stage uses a static create method and also receives
 * the unlockedAll flag, so the screens and the purchases both observe it.
 */
using System.Collections;
using System.Collections.Immutable;
using Assets.Code.Ads.GreedyGame;
using Assets.Code.Configuration;
using Assets.Code.GameType;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Factories;
using Assets.Code.Screens.Unlock;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Init {
	/// <summary>
	/// The purchases slot is PurchasesInitPartPony, so the third lambda must produce that type
	/// rather than the common PurchasesInitPart.
	/// </summary>
	public class MainControllerPony : MainController<AdsInitPart, ScreensInitPartPony, PurchasesInitPartPony> {
		/// <summary>
		/// The signature differs from the advanced init only in DataForGameTypePony and
		/// PonyGameConfig, so callers pass the same other arguments.
		/// </summary>
		public static IEnumerator init(
			StageReporting<InitStageName> stageReporting, DataForGameTypePony gameData,
			Screens.ScreensBinding screens, ITLPIAB iab, RateUs rateUs, RectTransform additionalButtonsPanel,
			SpriteRenderer background, UIClickForwarder noAds, bool isLevelTestMode,
			OfferwallButtonPositions offerwall, Ferr2DT_PathTerrain menuTerrain,
			AudioSource backgroundAudio, ImmutableArray<ItemUnlockScreen> unlockScreens,
			ImmutableArray<ItemUnlockScreenWithAds> unlockScreensWithAds,
			ImmutableArray<IHasBuyWholeGameButton> buyWholeGameScreens, IRxVal<bool> unlockedAll,
			ModelsInitPart modelsInitPart, LORVARELAnalytics analytics, 
			IDelayedInitSubsystem<LORVARELAds> ads, Option<BatchOps> batchOpt,
			IDelayedInitSubsystem<LORVARELConfig> lorvarelConfig,
			GameConfigCommon gameConfigCommon, PonyGameConfig gameConfig,
			DialogFactory dialogFactory, Future<Unit> noAdsDisabled, Future<Texture2D> mainLogoTextureReplacement,
			Option<GreedyGameLORVARELManager> greedyGameManager
		) {
			// unlockedAll goes first in the create call, ahead of the models, while the purchases
			// constructor receives it after noAds. Mixing up these two positions would bind values
			// to the wrong parameters wherever their types match.
			return init(
				stageReporting, gameData, screens, background, menuTerrain, backgroundAudio,
				modelsInitPart,
				() => new AdsInitPart(
					offerwall, noAds, ads, analytics, unlockScreensWithAds, iab, lorvarelConfig.future, 
					gameConfigCommon, greedyGameManager
				),
				(selectedWorld, adsPart) => ScreensInitPartPony.create(
					gameData, unlockedAll, modelsInitPart.wModels, screens, rateUs, additionalButtonsPanel,
					selectedWorld, isLevelTestMode, adsPart, menuTerrain, buyWholeGameScreens, analytics,
					iab, batchOpt, lorvarelConfig, gameConfigCommon, gameConfig, dialogFactory,
					mainLogoTextureReplacement
				),
				screensPart => new PurchasesInitPartPony(
					modelsInitPart.cModels, modelsInitPart.wModels,
					modelsInitPart.somethingEverPurchased, ads.future, screens, gameData.gameIAPs,
					iab, screensPart, noAds, unlockedAll, unlockScreens, buyWholeGameScreens, analytics, dialogFactory,
					noAdsDisabled
				)
			);
		}
	}
}
