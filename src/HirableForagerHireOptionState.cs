/// <summary>
/// What a hire option is: a regular hire, a rehire at a discount, or the free trial (which the
/// forager offers under TrialHire and its option slot tests as TRIAL: the same option).
/// </summary>
public enum HirableForagerHireOptionState
{
	RegularHire,
	DiscountRehire,
	TrialHire,
	TRIAL = TrialHire,
}
