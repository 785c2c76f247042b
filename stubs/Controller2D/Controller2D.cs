// Stand-in for the Darkside Games 2D controller tilemap tools (DarksideGames.Controller2D.Tilemaps):
// src/ only imports the namespace.
namespace DarksideGames.Controller2D.Tilemaps { }
