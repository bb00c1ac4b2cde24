using System;
using System.Drawing;
using ContentAlignment = Valsara.Advantage.Enums.ContentAlignment;

namespace Valsara.Advantage.Controls
{
	/// <summary>
	/// Paints a keypad twice: KeypadBitmap with every button up and KeypadPressedBitmap with every
	/// button pressed (colours inverted, edges sunken), from which CalcImageKeypad copies the
	/// rectangle of the button held down.
	/// </summary>
	public class DrawKeypad : IDisposable
	{
		/// <summary> Bold text on the text buttons drawn after it is set. </summary>
		public bool FontBold = true;
		public readonly Bitmap KeypadBitmap;
		public readonly Bitmap KeypadPressedBitmap;

		private Graphics g;		// draws on KeypadBitmap
		private Graphics gp;	// draws on KeypadPressedBitmap
		private Color shadow;
		private Color light;
		private Font regular = new Font("Tahoma", 6.5f);
		private Font bold = new Font("Tahoma", 7.5f, FontStyle.Bold);
		private Font big = new Font("Tahoma", 12f, FontStyle.Bold);

		/// <summary>
		/// back fills the keypad; buttons have light top and left edges and shadow bottom and right
		/// ones; framed edges the whole keypad as a sunken panel. The top headerHeight pixels are a
		/// strip in headerColor, where the keypad writes its status text.
		/// </summary>
		public DrawKeypad(int width, int height, double scale, Color back, Color shadow, Color light, bool framed, int headerHeight, Color headerColor)
		{
			this.shadow = shadow;
			this.light = light;
			this.KeypadBitmap = new Bitmap((int)(width * scale), (int)(height * scale));
			this.KeypadPressedBitmap = new Bitmap(this.KeypadBitmap.Width, this.KeypadBitmap.Height);
			this.g = Graphics.FromImage(this.KeypadBitmap);
			this.gp = Graphics.FromImage(this.KeypadPressedBitmap);
			foreach(Graphics gr in new Graphics[] { this.g, this.gp })
			{
				gr.ScaleTransform((float)scale, (float)scale);
				gr.Clear(back);
				using(SolidBrush b = new SolidBrush(headerColor))
				{
					gr.FillRectangle(b, 0, 0, width, headerHeight);
				}
				if(framed)
				{
					Edges(gr, 0, 0, width, height, shadow, light);
				}
			}
		}

		/// <summary> A text button; large is for single-character keys. </summary>
		public void DrawButton(string text, int x, int y, int w, int h, Color fore, Color back, bool large)
		{
			Button(x, y, w, h, back);
			Font f = large ? this.big : this.FontBold ? this.bold : this.regular;
			Rectangle r = new Rectangle(x, y, w, h);
			Label(this.g, text, f, fore, r);
			Label(this.gp, text, f, Invert(fore), r);
		}

		/// <summary> An image centred on a button; the images carry their own colours, not fore. </summary>
		public void DrawButton(Image img, Image pressedImg, int x, int y, int w, int h, Color fore, Color back)
		{
			Button(x, y, w, h, back);
			DrawButton(img, pressedImg, x + (w - img.Width) / 2, y + (h - img.Height) / 2);
		}

		/// <summary> An image that is the whole button. </summary>
		public void DrawButton(Image img, Image pressedImg, int x, int y)
		{
			this.g.DrawImage(img, x, y, img.Width, img.Height);
			this.gp.DrawImage(pressedImg, x, y, pressedImg.Width, pressedImg.Height);
		}

		/// <summary> A button without a label (the keypad draws one over it). </summary>
		public void DrawButton(int x, int y, int w, int h, Color back)
		{
			Button(x, y, w, h, back);
		}

		/// <summary> Releases the drawing tools; the bitmaps belong to whoever took them. </summary>
		public void Dispose()
		{
			this.g.Dispose();
			this.gp.Dispose();
			this.regular.Dispose();
			this.bold.Dispose();
			this.big.Dispose();
		}

		private void Button(int x, int y, int w, int h, Color back)
		{
			using(SolidBrush b = new SolidBrush(back))
			{
				this.g.FillRectangle(b, x, y, w, h);
				b.Color = Invert(back);
				this.gp.FillRectangle(b, x, y, w, h);
			}
			Edges(this.g, x, y, w, h, this.light, this.shadow);
			Edges(this.gp, x, y, w, h, this.shadow, this.light);
		}

		private static void Edges(Graphics gr, int x, int y, int w, int h, Color topLeft, Color bottomRight)
		{
			int r = x + w - 1, b = y + h - 1;
			using(Pen p = new Pen(topLeft))
			{
				gr.DrawLines(p, new Point[] { new Point(x, b), new Point(x, y), new Point(r, y) });
				p.Color = bottomRight;
				gr.DrawLines(p, new Point[] { new Point(r, y), new Point(r, b), new Point(x, b) });
			}
		}

		private static void Label(Graphics gr, string text, Font f, Color c, Rectangle r)
		{
			using(SolidBrush b = new SolidBrush(c))
			{
				DrawText.DrawString(gr, text, f, b, r, ContentAlignment.MiddleCenter, true, true);
			}
		}

		private static Color Invert(Color c)
		{
			return Color.FromArgb(255 - c.R, 255 - c.G, 255 - c.B);
		}
	}
}
