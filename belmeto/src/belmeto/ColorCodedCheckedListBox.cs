namespace belmeto
{
	using System;
	using System.Windows.Forms;
	using System.Drawing;

	/// <summary>
	/// CheckedListBox复选框内容文字变为黑色
	/// </summary>
	/// <remarks></remarks>
	public class ColorCodedCheckedListBox : CheckedListBox
	{
		/// <summary>
		/// Each item is drawn in black on the list's background, keeping only the focus state, so
		/// selection never recolours it.
		/// </summary>
		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			// First make our DrawItemEventArgs object to pass to the base class.
			DrawItemEventArgs blackItemArgs = new DrawItemEventArgs(e.Graphics, e.Font, new Rectangle(e.Bounds.Location, e.Bounds.Size), e.Index,
														   ((e.State & DrawItemState.Focus) == DrawItemState.Focus ? DrawItemState.Focus : DrawItemState.None), Color.Black, this.BackColor);

			base.OnDrawItem(blackItemArgs);
		}
	}
}
