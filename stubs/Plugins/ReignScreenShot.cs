/*
 * Stand-in for the Reign plug-in's screenshot namespace (YunWeb.Reign.Plugin.ScreenShot). Only
 * named in a using line (BoatGameLevelMenu.cs); nothing of it is used.
 */
namespace YunWeb.Reign.Plugin.ScreenShot
{
}
