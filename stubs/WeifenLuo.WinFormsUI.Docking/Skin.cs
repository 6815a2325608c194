// Small stand-in for the DockPanelSuite 2.x docking library (WeifenLuo.WinFormsUI.Docking): only
// DockPanelSuite 3.1.1 is served and it shows nothing under Mono here. The skin classes the designer
// fills in; they only hold the values, the panes are drawn by plain tab controls.
using System.Drawing;
using System.Drawing.Drawing2D;

namespace WeifenLuo.WinFormsUI.Docking
{
	public class DockPanelSkin
	{
		public AutoHideStripSkin AutoHideStripSkin { get; set; }
		public DockPaneStripSkin DockPaneStripSkin { get; set; }
	}

	public class AutoHideStripSkin
	{
		public DockPanelGradient DockStripGradient { get; set; }
		public TabGradient TabGradient { get; set; }
		public Font TextFont { get; set; }
	}

	public class DockPaneStripSkin
	{
		public DockPaneStripGradient DocumentGradient { get; set; }
		public DockPaneStripToolWindowGradient ToolWindowGradient { get; set; }
		public Font TextFont { get; set; }
	}

	public class DockPaneStripGradient
	{
		public TabGradient ActiveTabGradient { get; set; }
		public TabGradient InactiveTabGradient { get; set; }
		public DockPanelGradient DockStripGradient { get; set; }
	}

	public class DockPaneStripToolWindowGradient : DockPaneStripGradient
	{
		public TabGradient ActiveCaptionGradient { get; set; }
		public TabGradient InactiveCaptionGradient { get; set; }
	}

	public class DockPanelGradient
	{
		public Color StartColor { get; set; }
		public Color EndColor { get; set; }
		public LinearGradientMode LinearGradientMode { get; set; }
	}

	public class TabGradient : DockPanelGradient
	{
		public Color TextColor { get; set; }
	}
}
