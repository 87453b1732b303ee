/*
 * Raises the engine notification asking hero houses to update, then completes in the same call
 * without waiting for a response.
 */
using UnityEngine;

//-------------------------------------------------------------------
// UpdateHeroHouseAction
//-------------------------------------------------------------------

[Preserve(AllMembers=true)]
public class UpdateHeroHouseAction : SVProtoActionController
{
	public UpdateHeroHouseAction(SVProtoAction data) : base(data)
	{
	}

	public override void Start ()
	{
		SVEngineNotifications.RaiseNeedToUpdateHeroHouses();
		_isComplete = true;
	}
}
