// Stand-in for the Ferr2D terrain component (Ferr2DT_PathTerrain): the menu's hill, a plain component here.
using UnityEngine;

public class Ferr2DT_PathTerrain : MonoBehaviour { }
