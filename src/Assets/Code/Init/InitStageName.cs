namespace Assets.Code.Init {
  /// <summary>The stages of MainController.init, in order.</summary>
  public enum InitStageName { AdsPart, ScreensPart, PurchasesPart, Menu, StartScreen }
}
