/*
 * Bridges ISolidState to typed states: Entering casts the context to T and runs DoEntering,
 * Exiting runs DoExiting, and restoring from storage reuses Entering.
 */
using System;
using Solid.State;

public abstract class CommonStateBase<T> : ISolidState where T : class
{
  protected T _context;

  protected abstract void DoEntering();
  protected abstract void DoExiting();
  
  public void EnteringFromStorage(object context)
  {
     Entering(context);
  }

  public void Entering(object context)
  {
    // Cast context
    _context = context as T;

    try
    {
      DoEntering();
    }
    catch(Exception e)
    {
      throw e;
    }
  }

  public void Exiting(object context)
  {
    DoExiting();
  }
}
