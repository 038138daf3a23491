/*
 * A screen that adds nothing to the base Screen's behaviour.
 */
namespace Assets.Code.Screens {
  public class NoAdsScreen : Screen { }
}
