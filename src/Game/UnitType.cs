/*
 * Kinds of unit: soldier and heavy, each in a normal and a dark form.
 */
namespace Game{
	public enum UnitType{
		SOLDIER,
		DARK_SOLDIER,
		HEAVY,
		DARK_HEAVY
	}
}
