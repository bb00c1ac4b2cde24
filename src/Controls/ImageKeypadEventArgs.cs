using System;
using Valsara.Advantage.Enums;

namespace Valsara.Advantage.Controls
{
	public delegate void ImageKeypadEventHandler(object sender, ImageKeypadEventArgs e);

	/// <summary>
	/// The command of the keypad button that was clicked, and where.
	/// </summary>
	public class ImageKeypadEventArgs : EventArgs
	{
		public KeyCommands KeyCommand { get; }
		// The mouse position in the keypad (a menu opens there).
		public int X { get; }
		public int Y { get; }

		public ImageKeypadEventArgs(KeyCommands key, int x, int y)
		{
			this.KeyCommand = key;
			this.X = x;
			this.Y = y;
		}
	}
}
