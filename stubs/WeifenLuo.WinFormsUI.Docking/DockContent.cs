// Small stand-in for the DockPanelSuite 2.x docking library (WeifenLuo.WinFormsUI.Docking): only
// DockPanelSuite 3.1.1 is served and it shows nothing under Mono here. See DockPanel.cs.
using System;
using System.Windows.Forms;

namespace WeifenLuo.WinFormsUI.Docking
{
	/// <summary>A form shown inside a DockPanel, filling a tab page of one of its panes.</summary>
	public class DockContent : Form
	{
		// Indexed by DockStyle: None, Top, Bottom, Left, Right, Fill.
		private static readonly DockState[] StyleStates = { DockState.Unknown, DockState.DockTop, DockState.DockBottom, DockState.DockLeft, DockState.DockRight, DockState.Document };

		private TabPage _page;
		private DockState _dockState = DockState.Unknown;

		/// <summary>The state the content was last shown in; Show(panel) returns it there.</summary>
		internal DockState ShowState { get; private set; } = DockState.Document;

		public event EventHandler DockStateChanged;

		/// <summary>The panel the content was shown in, also while hidden; null before and after it is closed.</summary>
		public DockPanel DockPanel { get; private set; }

		public DockState DockState => _dockState;

		/// <summary>Closing by the user hides the content instead of disposing it.</summary>
		public bool HideOnClose { get; set; }

		/// <summary>The name a saved layout keeps for this content.</summary>
		public string PersistString => GetPersistString();

		protected virtual string GetPersistString()
		{
			return string.Format("{0}.{1}", GetType(), Text);
		}

		/// <summary>Shows the content where it was last shown (first time: as a document) and activates it.</summary>
		public void Show(DockPanel dockPanel)
		{
			Show(dockPanel, _dockState == DockState.Unknown || _dockState == DockState.Hidden ? ShowState : _dockState);
		}

		/// <summary>Shows the content in the area of the state, as a tab of the area's last pane unless it is already there.</summary>
		public void Show(DockPanel dockPanel, DockState dockState)
		{
			Place(dockPanel, dockState, false);
			Activate();
		}

		/// <summary>Moves the content into a new pane at that side of the panel (Fill: the document area); None leaves it.</summary>
		public void DockTo(DockPanel panel, DockStyle dockStyle)
		{
			if (dockStyle != DockStyle.None)
				Place(panel, StyleStates[(int)dockStyle], true);
		}

		internal void Place(DockPanel dockPanel, DockState dockState, bool newPane)
		{
			if (DockPanel == null)
			{
				DockPanel = dockPanel;
				dockPanel.Contents.Add(this);
				TopLevel = false;
				FormBorderStyle = FormBorderStyle.None;
				Dock = DockStyle.Fill;
				_page = new TabPage(Text);
				_page.Controls.Add(this);
				Visible = true;
			}
			if (dockState == DockState.Hidden)
			{
				Hide();
				return;
			}
			DockPane from = _page.Parent as DockPane;
			DockArea area = DockPanel.Area(dockState);
			if (newPane || from == null || from.Parent != area)
			{
				DockPane to = area.Pane(newPane);
				from?.TabPages.Remove(_page);
				to.TabPages.Add(_page);
				(from?.Parent as DockArea)?.Tidy();
				area.Tidy();
			}
			ShowState = dockState;
			SetDockState(dockState);
		}

		/// <summary>Takes the content out of its pane; Show(panel) brings it back.</summary>
		public new void Hide()
		{
			if (_page == null)
			{
				base.Hide();
				return;
			}
			DockPane from = _page.Parent as DockPane;
			if (from != null)
			{
				from.TabPages.Remove(_page);
				((DockArea)from.Parent).Tidy();
			}
			SetDockState(DockState.Hidden);
		}

		/// <summary>Brings the content's tab to the front of its pane.</summary>
		public new void Activate()
		{
			DockPane pane = _page?.Parent as DockPane;
			if (pane != null)
				pane.SelectedTab = _page;
		}

		private void SetDockState(DockState dockState)
		{
			if (dockState == _dockState)
				return;
			_dockState = dockState;
			DockStateChanged?.Invoke(this, EventArgs.Empty);
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			if (_page != null)
				_page.Text = Text;
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			base.OnFormClosing(e);
			if (HideOnClose && !e.Cancel && e.CloseReason == CloseReason.UserClosing && _page != null)
			{
				e.Cancel = true;
				Hide();
			}
		}

		/// <summary>A content closed for good leaves its panel.</summary>
		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			base.OnFormClosed(e);
			if (_page == null)
				return;
			Hide();
			DockPanel.Contents.Remove(this);
			DockPanel = null;
			_page.Controls.Remove(this);
			_page.Dispose();
			_page = null;
			SetDockState(DockState.Unknown);
		}
	}
}
