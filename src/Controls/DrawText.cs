using System.Drawing;
using ContentAlignment = Valsara.Advantage.Enums.ContentAlignment;

namespace Valsara.Advantage
{
	/// <summary>
	/// Draws text that may hold superscripts marked the way unit symbols store them ("ft^2^").
	/// </summary>
	public static class DrawText
	{
		/// <summary>
		/// Draws text on one line, centred vertically in rect and aligned across it. clip keeps
		/// the text inside rect; superscripts draws each part between ^ marks smaller and raised
		/// (without it the text is drawn as it is).
		/// </summary>
		public static void DrawString(Graphics g, string text, Font font, Brush brush, Rectangle rect, ContentAlignment align, bool clip, bool superscripts)
		{
			// Even parts are plain text, odd parts superscripts.
			string[] parts = superscripts ? text.Split('^') : new string[] { text };
			using(Font small = new Font(font.FontFamily, font.Size * 0.7f, font.Style, font.Unit))
			using(StringFormat format = new StringFormat(StringFormat.GenericTypographic))
			{
				format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
				float width = 0;
				for(int i = 0; i < parts.Length; i++)
				{
					width += g.MeasureString(parts[i], i % 2 == 0 ? font : small, PointF.Empty, format).Width;
				}
				float x = align == ContentAlignment.MiddleCenter ? rect.X + (rect.Width - width) / 2 : rect.X;
				float y = rect.Y + (rect.Height - font.GetHeight(g)) / 2;
				Region old = g.Clip;
				if(clip)
				{
					g.SetClip(rect);
				}
				// Every part starts at the same top, so a superscript's smaller font sits higher.
				for(int i = 0; i < parts.Length; i++)
				{
					Font f = i % 2 == 0 ? font : small;
					g.DrawString(parts[i], f, brush, x, y, format);
					x += g.MeasureString(parts[i], f, PointF.Empty, format).Width;
				}
				g.Clip = old;
				old.Dispose();
			}
		}
	}
}
