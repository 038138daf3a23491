/*
 * Extends the winnings box with place-dependent trophy data and extra animations, texts, images
 * and particle references, all held as serialized fields. Trophy data for places one to three sits
 * in a nested serialized struct. trophyByPlace returns that data as an Option, so any other place
 * yields none.
 */
#region

using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using com.beltelor.LORVARELLib.Functional;
using Assets.Code.Models;

#endregion

namespace Assets.Code.Currency {
    public class WinningBoxRc : WinningsBox {
        public DOTweenAnimation placeMultiplierAnimation;
        public DOTweenAnimation placeTextAnimation;
        public DOTweenAnimation amountAnimation;

        public Text placeText;

        public Image placeMultiplierImage;
        public DOTweenPath trophyMultiplierParticles;

        public ParticleSystem finishMultiplierParticle;

        public Transform[] trophyParticlePositions;

        public Transform wonButtons;
        public Image background;

        #region Trophies
        /// <summary>
        /// FormerlySerializedAs lets data saved under the name "trophies" load into this private
        /// field; the struct fields below rely on the same mechanism.
        /// </summary>
        [SerializeField, FormerlySerializedAs("trophies")]
        Trophies _trophies;
        public Trophies trophies => _trophies;

        [System.Serializable]
        public struct Trophies {
            [SerializeField, FormerlySerializedAs("first")]
            TrophyData _first;
            public TrophyData first => _first;
            [SerializeField, FormerlySerializedAs("second")]
            TrophyData _second;
            public TrophyData second => _second;
            [SerializeField, FormerlySerializedAs("third")]
            TrophyData _third;
            public TrophyData third => _third;

            /// <summary>
            /// Matches on place.place: 1, 2 and 3 return first, second and third, while 0, 4 or any
            /// other value returns none rather than throwing.
            /// </summary>
            public Option<TrophyData> trophyByPlace(FinishPlace place) {
                switch (place.place) {
                    case 1: return F.some(_first);
                    case 2: return F.some(_second);
                    case 3: return F.some(_third);
                }
                return F.none<TrophyData>();
            }
        }

        [System.Serializable]
        public struct TrophyData {
            [SerializeField, FormerlySerializedAs("trophySprite")]
            Sprite _trophySprite;
            public Sprite trophySprite => _trophySprite;

            [SerializeField, FormerlySerializedAs("multiplierSprite")]
            Sprite _multiplierSprite;
            public Sprite multiplierSprite => _multiplierSprite;

            [SerializeField, FormerlySerializedAs("multiplier")]
            int _multiplier;
            public int multiplier => _multiplier;
        }
        #endregion

        /// <summary>
        /// Read from the first-place trophy's multiplier, so a first-place multiplier of 3 gives a
        /// denominator of 3.
        /// </summary>
        public int denominator => trophies.first.multiplier;
    }
}
