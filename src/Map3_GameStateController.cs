/*
 * The multi-mode scene's level controller; it decides the level as GameStateController does.
 */
public class Map3_GameStateController : GameStateController
{
}
