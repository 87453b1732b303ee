public enum GenericCropState
{
	Idle,
	InGround,
	Seeded,
	Growing_01,
	Growing_02,
	Grown,
}
