using System.Drawing;

namespace Valsara.Advantage.Enums
{
	/// <summary>
	/// Display names and file-name bases of the solvers and main tabs.
	/// </summary>
	public static class Names
	{
		public static string GetName(Solvers solver)
		{
			switch (solver)
			{
				case Solvers.EstimatorBlocks: return "Blocks";
				case Solvers.EstimatorTrim: return "Boards";
				case Solvers.EstimatorBricks: return "Bricks";
				case Solvers.EstimatorGeneralArea: return "General Area";
				case Solvers.EstimatorPaint: return "Paint";
				case Solvers.EstimatorPrimer: return "Primer";
				case Solvers.EstimatorRoll: return "Rolls";
				case Solvers.EstimatorStain: return "Stain";
				case Solvers.EstimatorStuds: return "Studs";
			}
			return solver.ToString();
		}

		/// <summary>
		/// The base of the solver's data file names, e.g. "EstimatorBlocks" for EstimatorBlocks.txt.
		/// </summary>
		public static string GetBareName(Solvers solver)
		{
			return solver.ToString();
		}

		public static string GetName(MainTabTypes tab)
		{
			return tab.ToString();
		}

		/// <summary>
		/// The tab's icon: a blank placeholder.
		/// </summary>
		public static Bitmap GetMainTabBitmap(MainTabTypes tab)
		{
			return new Bitmap(16, 16);
		}
	}
}
