/*
 * Screen-change intent that carries one world and prints itself with that world's name.
 */
using Assets.Code.Models;

namespace Assets.Code.Screens {
  public class BuyWorldIntent : IScreenChangeIntent {
    public readonly WorldModel world;
    public BuyWorldIntent(WorldModel world) { this.world = world; }
    public override string ToString() => $"{nameof(BuyWorldIntent)}[{world.name}]";
  }
}
