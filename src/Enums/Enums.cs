/*
 * Named values shared across the program: the commands keypad buttons send, keypad layouts, solver
 * kinds, tab kinds, and small display and registration choices. The enums carry no behavior; forms
 * and controls switch on them, cast them to array indexes and turn them into names.
 */
namespace Valsara.Advantage.Enums
{
	/// <summary>
	/// Commands sent by the image keypads.
	/// </summary>
	public enum KeyCommands
	{
		/// <summary>
		/// KeyNone is zero, so a KeypadButton that was never initialized sends it, and the keypad
		/// handlers play no click for it.
		/// </summary>
		KeyNone,
		Key0, Key1, Key2, Key3, Key4, Key5, Key6, Key7, Key8, Key9,
		Key10, Key11, Key12, Key13, Key14, Key15,
		KeyDecimal,
		KeyAdd, KeySubtract, KeyMultiply, KeyDivide, KeyEqual, KeyEnter,
		KeyBackspace, KeyCE, KeyToggleSign, KeyEEX, KeyPercent, KeyPI,
		KeySwapXandY, KeyRollStackDown,
		KeySquare, KeySquareRoot, KeyYToTheXPower, KeyLog, Key10ToTheXPower, KeyInverse,
		KeyLn, KeyEToTheXPower, KeyFactorial,
		KeySIN, KeyCOS, KeyTAN, KeyASIN, KeyACOS, KeyATAN,
		// the unit keys must stay in order: App.GetUnitButtonIndex counts from KeyUnits1
		KeyUnits1, KeyUnits2, KeyUnits3, KeyUnits4, KeyUnits5, KeyUnits6,
		KeyUnits7, KeyUnits8, KeyUnits9, KeyUnits10, KeyUnits11, KeyUnits12,
		KeyMemory, KeyMemoryPlus, KeyMemorySubtract,
		KeyPickSolver, KeySolverSet, KeySolverRecall, KeySolverFieldFIX,
		KeyEstimatorStore, KeyStore, KeyRecall, KeyConvertUnits, KeyDiagram, KeyDefault, KeyClear,
		KeyToggleKeypad, KeySettings, KeyHelp, KeyOK
	}

	/// <summary>
	/// The keypad layouts CalcImageKeypad draws.
	/// </summary>
	public enum KeypadIndex
	{
		Math1, Solver, Memory, Tape, TabsOptionsHelp, PopupDialog, Estimator,
		MainKeypadWithTabs, MiniUnits, MiniMath, TabMini
	}

	public enum Bases { Bin, Oct, Dec, Hex }

	/// <summary>
	/// Names.GetBareName uses the member name as a data file-name base, and GetName falls back to
	/// it for display, so renaming a member changes both.
	/// </summary>
	public enum Solvers
	{
		TriangleRight,
		EstimatorRoll, EstimatorTrim, EstimatorStuds, EstimatorGeneralLength, EstimatorWallPaper,
		EstimatorDrywall, EstimatorPlywood, EstimatorGeneralLengthWidth, EstimatorPrimer, EstimatorPaint,
		EstimatorStain, EstimatorGeneralArea, EstimatorConcrete, EstimatorRock, EstimatorMulch,
		EstimatorGeneralVolume, EstimatorBricks, EstimatorBlocks, EstimatorCarpet, EstimatorTile
	}

	public enum TabTypes { EstimatorArea, EstimatorLength }

	/// <summary>
	/// frmMain casts 0 and 1 to this type to index its two pages, so the members' order and count
	/// must match that array.
	/// </summary>
	public enum MainTabTypes { Units, Estimator }

	public enum UnitSystems { English, SI }

	public enum DisplayPrecisionMethods { DecimalPlaces }

	public enum RegistrationType { Demo, Registered }

	public enum ContentAlignment { MiddleLeft, MiddleCenter }

	public enum CalcImageDisplayRegions { XValue, UnitType }
}
