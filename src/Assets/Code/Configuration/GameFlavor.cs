/*
 * Lists the four game flavors that screens are asked about, as in backButtonEnabled.
 */
namespace Assets.Code.Configuration {
  public enum GameFlavor { ADVANCED, PONY, FKR, PLATFORMER }
}
