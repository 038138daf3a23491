/*
 * A screen with no back button, no background and no entry in the back history.
 */
using Assets.Code.Configuration;
using Assets.Code.Screens;

namespace Loading {
  public class LoadingScreen : Screen {
    public override bool backButtonEnabled(GameFlavor flavor) => false;
    public override bool useBackground => false;
    public override bool recordInHistory => false;
  }
}
