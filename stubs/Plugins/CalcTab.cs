/*
 * Stand-in for the Common.CalcTab namespace of an outside calculation-table library. Only named
 * in a using line (PhysicsProp.cs); nothing of it is used.
 */
namespace Common.CalcTab
{
}
