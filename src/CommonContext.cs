/*
 * Holds a SolidMachine reference as a shared context for states.
 */
using Solid.State;

public class CommonContext<T>
{
  public SolidMachine<T> Machine;
}
