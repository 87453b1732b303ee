public enum HirableForagerHireOptionState
{
	RegularHire,
	DiscountRehire,
	TrialHire,
	TRIAL,
}
