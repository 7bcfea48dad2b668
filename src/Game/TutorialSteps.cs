namespace Game{
	/// <summary>
	/// Declared in tutorial order: the code compares steps with >= and saves them as ints.
	/// </summary>
	public enum TutorialStepClassic{
		INTRO_DIALOG,
		ROOTS,
		WATER,
		NUTRIENTS,
		GATHER,
		PROTECTOR_DIALOG,
		PROTECTOR,
		SEEDER_DIALOG,
		SEEDER,
		BARRACKS_DIALOG,
		BARRACKS,
		// No step follows BARRACKS, so the free play after the tutorial is its last step.
		MEDITATE = BARRACKS
	}
	
	public enum TutorialStepDefend{
		INTRO_DIALOG,
		PURIFY_DIALOG,
		PURIFY
	}
	
	public enum TutorialStepAttack{
		INTRO_DIALOG,
		DARK_SAGE_DIALOG,
		DARK_SAGE
	}
}
