/*
 * Screen that shows a coin purchase dialog and, after a purchase, swaps it for an animated coin
 * transfer box. coinsAcquired returns a nested future. The outer future completes once the box has
 * scaled in. The inner one completes once the counter has tweened down and the box has scaled out,
 * yielding the intent the screen was last enabled with. animationRunning allows only one animation
 * at a time, and OnEnable restores the dialog view. The init(Audio) overload supplies the coin
 * collect sound passed to the coin spawner.
 */
using System.Collections.Generic;
using Assets.Code.Currency;
using Assets.Code.Screens.Events;
using Assets.Code.Utils;
using DG.Tweening;
using UnityEngine;
using com.beltelor.LORVARELLib.Android;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;

namespace Assets.Code.Screens.Coins
{
    public class BuyCoinsScreen : Screen, IMB_OnEnable {
        #pragma warning disable 649
        [SerializeField] BuyCoinsDialogBinding buyCoinsDialog;
        [SerializeField] CoinTransferBinding coinTransferBinding;
        [SerializeField] GameObject[] noAdsObjectsToDisable;
        #pragma warning restore 649
        Audio coinCollectSound;
        /// <summary>
        /// Stored on each enable and handed back by coinsAcquired's futures.
        /// </summary>
        IScreenChangeIntent intent;
        /// <summary>
        /// Set at the start of coinsAcquired and cleared only after the box has scaled out at the
        /// end of the transfer.
        /// </summary>
        bool animationRunning;

        public bool isActive => buyCoinsDialog.gameObject.activeSelf;
        public List<BuyCoinsButton> buttons => buyCoinsDialog.buyCoinsButtons;

        public override void enable(IScreenChangeIntent intent) {
            base.enable(intent);
            this.intent = intent;
        }

        protected override void init() {
            base.init();
            buyCoinsDialog.gameObject.SetActive(true);
            // The close button pushes a back event instead of acting on the screen directly.
            buyCoinsDialog.closeButton.onClick.subscribe(
                _ => eventStream.push(ScreenEventBackClicked.once)
            );
        }

        public BuyCoinsScreen init(Audio coinCollectSound) {
            this.coinCollectSound = coinCollectSound;
            return this;
        }

        public Future<Future<IScreenChangeIntent>> coinsAcquired(int amount, Vector3 iconPosition) {
            // A second call while an animation is running logs an error and returns
            // already-completed futures carrying the current intent. This lets the caller continue
            // without a second animation.
            if (animationRunning) {
                Log.error($"{nameof(BuyCoinsScreen)}#{nameof(coinsAcquired)}: Can't run two animations at once!");
                return Future.successful(Future.successful(intent));
            }

            animationRunning = true;
            buyCoinsDialog.gameObject.SetActive(false);
            coinTransferBinding.gameObject.SetActive(true);

            // The counter starts at the purchased amount. Each change rewrites the box's amount
            // text until the subscription is dropped.
            var currencyCurrent = RxRef.a(amount);
            var textUpdateSub = currencyCurrent.subscribe(v => {
                coinTransferBinding.amount.text = v.ToString();
            });

            return Future<Future<IScreenChangeIntent>>.async(boxOpened => {
                // At this point we show the box and start animating.
                coinTransferBinding.transform.DOScale(Vector3.one * 0.11f, 0.75f)
                    .From()
                    .OnComplete(() => {
                            // From() animates the box up from 0.11 scale to its current scale over
                            // 0.75 s. Only then does the outer future complete, with the inner
                            // future that tracks the transfer.
                            boxOpened.complete(Future<IScreenChangeIntent>.async(boxClosed => {
                                var duration = 2.seconds();
                                // Spawns 15 pooled coins with the coin sound and iconPosition,
                                // over the same 2-second duration used for the counter tween
                                // below.
                                CoinTransferAnimation.spawnNewCoins(
                                    15, duration, coinCollectSound.some(),
                                    transform,
                                    coinTransferBinding.coinPool.pool,
                                    () => iconPosition
                                );
                                // Tweens the counter from the purchased amount to 0 over 2
                                // seconds. The coroutine's completion drives the shine loop and
                                // the closing steps.
                                var transferAnimationF = Future.fromCoroutine(GameCoinsView.tweenCoins(currencyCurrent, 0, duration));
                                // Returning true keeps the callback running each frame. The shine
                                // turns 1 degree per frame until the counter tween's future
                                // completes.
                                ASync.EveryFrame(() => {
                                    coinTransferBinding.spinningShine.Rotate(0f, 0f, 1f);
                                    if (transferAnimationF.isCompleted) return false;
                                    return true;
                                });

                                transferAnimationF.onComplete(_ => {
                                    // Dropping the subscription stops further text updates before
                                    // the box scales out.
                                    textUpdateSub.unsubscribe();
                                    coinTransferBinding.transform.DOScale(Vector3.zero, 0.25f).OnComplete(() => {
                                        // Resetting the scale is needed because the next opening
                                        // uses From(), which tweens up to the current scale. Left
                                        // at zero, it would animate from 0.11 down to 0.
                                        coinTransferBinding.transform.localScale = Vector3.one;
                                        animationRunning = false;
                                        boxClosed.complete(intent);
                                    });
                                });
                            }));
                        }
                    );
            });
        }

        public void OnEnable() {
            // Each time the screen is enabled, it starts on the purchase dialog with the transfer
            // box hidden.
            buyCoinsDialog.gameObject.SetActive(true);
            coinTransferBinding.gameObject.SetActive(false);
        }

        public void disableNoAds() {
            // Hides every listed object; nothing in this class turns them back on.
            foreach (var obj in noAdsObjectsToDisable) {
                obj.SetActive(false);
            }
        }
    }
}
