/*
 * Stand-in for CalraTix.PreProcessorDirectives, the target of the alias PG in SwipeControl.cs,
 * SignInMenu.cs, Test123.cs, ThreadedLoad.cs, Shadow.cs and Sphere.cs. PG is never used.
 */
namespace CalraTix.PreProcessorDirectives
{
}
