public enum GenericCropState
{
	Idle,
	// An empty plot, as the tutorial's steps (CropGameActions) name it.
	InGround = Idle,
	Seeded,
	Growing_01,
	Growing_02,
	Grown,
}
