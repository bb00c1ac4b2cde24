using Valsara.Advantage.Enums;

namespace Valsara.Advantage.Controls
{
	/// <summary>
	/// A column of keypad buttons between two x edges. A struct, so a new array of columns is
	/// ready for InitColumn.
	/// </summary>
	public struct KeypadColumn
	{
		public int left;
		public int right;
		public KeypadButton[] Buttons;

		public void InitColumn(int left, int right, int count)
		{
			this.left = left;
			this.right = right;
			this.Buttons = new KeypadButton[count];
		}
	}

	/// <summary>
	/// One button of a column: its y edges and the command it sends.
	/// </summary>
	public struct KeypadButton
	{
		public int top;
		public int bottom;
		public KeyCommands keyID;

		public void InitButton(int top, int bottom, KeyCommands key)
		{
			this.top = top;
			this.bottom = bottom;
			this.keyID = key;
		}
	}
}
