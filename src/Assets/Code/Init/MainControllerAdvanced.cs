/*
 * Starts the game by giving the shared generic controller's init three factory lambdas instead of
 * finished objects. The ads part needs no inputs. The screens part is built from the selected
 * world and that ads part, and the purchases part from the screens part, so each stage depends on
 * the one before it. The many parameters are captured by these closures and divided among the
 * three parts.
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
	/// The type arguments fix what each factory must return: AdsInitPart, ScreensInitPartAdvanced
	/// and PurchasesInitPart.
	/// </summary>
	public class MainControllerAdvanced : MainController<AdsInitPart, ScreensInitPartAdvanced, PurchasesInitPart> {
		/// <summary>
		/// This method constructs no part itself; each lambda runs only when the base init calls
		/// it.
		/// </summary>
		public static IEnumerator init(
			StageReporting<InitStageName> stageReporting, DataForGameTypeAdvanced gameData,
			Screens.ScreensBinding screens, ITLPIAB iab, RateUs rateUs, RectTransform additionalButtonsPanel,
			SpriteRenderer background, UIClickForwarder noAds, bool isLevelTestMode,
			OfferwallButtonPositions offerwall, Ferr2DT_PathTerrain menuTerrain,
			AudioSource backgroundAudio, ImmutableArray<ItemUnlockScreen> unlockScreens,
			ImmutableArray<ItemUnlockScreenWithAds> unlockScreensWithAds,
			ImmutableArray<IHasBuyWholeGameButton> buyWholeGameScreens, IRxVal<bool> unlockedAll, 
			ModelsInitPart modelsInitPart, LORVARELAnalytics analytics, 
			IDelayedInitSubsystem<LORVARELAds> ads, Option<BatchOps> batchOpt,
			IDelayedInitSubsystem<LORVARELConfig> lorvarelConfig,
			GameConfigCommon gameConfigCommon, AdvancedGameConfig gameConfig,
			DialogFactory dialogFactory, Future<Unit> noAdsDisabled, Future<Texture2D> mainLogoTextureReplacement,
			Option<GreedyGameLORVARELManager> greedyGameManager
		) {
			// Values the base uses directly go first. Shared values then fan out: ads reaches the
			// ads part as the subsystem and the purchases part as ads.future. lorvarelConfig goes
			// whole to screens but only as its future to ads. wModels feeds both screens and
			// purchases, while noAds and buyWholeGameScreens each reach two parts.
			return init(
				stageReporting, gameData, screens, background, menuTerrain, backgroundAudio,
				modelsInitPart,
				() => new AdsInitPart(
					offerwall, noAds, ads, analytics, unlockScreensWithAds, iab, lorvarelConfig.future, 
					gameConfigCommon, greedyGameManager
				),
				(selectedWorld, adsPart) => new ScreensInitPartAdvanced(
					gameData, modelsInitPart.wModels, screens, rateUs, additionalButtonsPanel,
					selectedWorld, isLevelTestMode, adsPart, menuTerrain, buyWholeGameScreens, analytics,
					iab, batchOpt, lorvarelConfig, gameConfigCommon, gameConfig, dialogFactory,
					mainLogoTextureReplacement
				),
				screensPart => new PurchasesInitPart(
					modelsInitPart.cModels, modelsInitPart.wModels,
					modelsInitPart.somethingEverPurchased, ads.future, screens, gameData.gameIAPs,
					iab, screensPart, noAds, unlockedAll, unlockScreens, buyWholeGameScreens, analytics, dialogFactory,
					noAdsDisabled
				)
			);
		}
	}
}
