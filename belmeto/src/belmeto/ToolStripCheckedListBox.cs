/*
 * Hosts a ColorCodedCheckedListBox so it can sit in a ToolStrip, MenuStrip or ContextMenuStrip.
 * The property returns the hosted control cast to its own type.
 */
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace belmeto
{
	/// <summary>
	/// 支持色彩的checkedlistbox控件
	/// </summary>
	[ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip | ToolStripItemDesignerAvailability.MenuStrip | ToolStripItemDesignerAvailability.ContextMenuStrip)]
	[System.ComponentModel.DefaultProperty("Items"),]
	public class ToolStripCheckedListBox : ToolStripControlHost
	{
		/// <summary>
		/// 支持色彩的checkedlistbox控件
		/// </summary>
		public ToolStripCheckedListBox() : base(new ColorCodedCheckedListBox())
		{
		}

		/// <summary>
		/// 获取支持色彩的checkedlistbox控件
		/// </summary>
		public  ColorCodedCheckedListBox CheckedListBoxControl
		{
			// The hosted control is the one passed to the base constructor, so this cast returns
			// it.
			get {return this.Control as ColorCodedCheckedListBox;}
		}
	}
}
