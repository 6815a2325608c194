// Small stand-in for the DockPanelSuite 2.x docking library (WeifenLuo.WinFormsUI.Docking). Only
// DockPanelSuite 3.1.1 is served, and under Mono here it shows nothing, so this keeps the 2.x names
// belmeto uses over plain Windows Forms controls: a panel with four side areas (with splitters) and
// a document area in the middle, each holding panes of tabbed contents.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace WeifenLuo.WinFormsUI.Docking
{
	public enum DockState { Unknown, Float, DockTopAutoHide, DockLeftAutoHide, DockBottomAutoHide, DockRightAutoHide, Document, DockTop, DockLeft, DockBottom, DockRight, Hidden }

	public enum DocumentStyle { DockingMdi, DockingWindow, DockingSdi, SystemMdi }

	public delegate DockContent DeserializeDockContent(string persistString);

	public class DockPanel : Panel
	{
		public DockPanel()
		{
			// The fill area is added first so that it takes what the side areas leave.
			foreach (DockState state in new[] { DockState.Document, DockState.DockTop, DockState.DockBottom, DockState.DockLeft, DockState.DockRight })
			{
				DockArea area = new DockArea(state);
				if (area.Splitter != null)
					Controls.Add(area.Splitter);
				Controls.Add(area);
			}
		}

		public DockPanelSkin Skin { get; set; } = new DockPanelSkin();

		public DocumentStyle DocumentStyle { get; set; }

		public bool RightToLeftLayout { get; set; }

		/// <summary>Every content shown in this panel, hidden ones included.</summary>
		public List<DockContent> Contents { get; } = new List<DockContent>();

		/// <summary>The area a state is shown in: auto-hide states show docked, Float and Unknown as documents.</summary>
		internal DockArea Area(DockState state)
		{
			if (state >= DockState.DockTopAutoHide && state <= DockState.DockRightAutoHide)
				state += DockState.DockTop - DockState.DockTopAutoHide;
			else if (state == DockState.Float || state == DockState.Unknown)
				state = DockState.Document;
			foreach (Control c in Controls)
				if (c is DockArea && ((DockArea)c).State == state)
					return (DockArea)c;
			throw new ArgumentException(state.ToString());
		}

		/// <summary>
		/// Writes the side areas' sizes and, pane by pane, each content's persist string, dock state,
		/// pane number and whether it is its pane's selected tab; hidden contents follow with their
		/// last shown state.
		/// </summary>
		public void SaveAsXml(string fileName)
		{
			XmlDocument doc = new XmlDocument();
			XmlElement root = (XmlElement)doc.AppendChild(doc.CreateElement("DockPanel"));
			int paneNumber = 0;
			foreach (Control c in Controls)
			{
				DockArea area = c as DockArea;
				if (area == null)
					continue;
				if (area.Splitter != null)
					root.SetAttribute(area.State.ToString(), area.Extent.ToString());
				foreach (DockPane pane in area.Controls)
				{
					foreach (TabPage page in pane.TabPages)
						AddContent(root, (DockContent)page.Controls[0], paneNumber, page == pane.SelectedTab);
					paneNumber++;
				}
			}
			foreach (DockContent content in Contents)
				if (content.DockState == DockState.Hidden)
					AddContent(root, content, -1, false);
			doc.Save(fileName);
		}

		private static void AddContent(XmlElement root, DockContent content, int pane, bool active)
		{
			XmlElement e = (XmlElement)root.AppendChild(root.OwnerDocument.CreateElement("Content"));
			e.SetAttribute("PersistString", content.PersistString);
			e.SetAttribute("State", content.ShowState.ToString());
			e.SetAttribute("Pane", pane.ToString());
			e.SetAttribute("Active", active.ToString());
			e.SetAttribute("Hidden", (content.DockState == DockState.Hidden).ToString());
		}

		/// <summary>
		/// Rebuilds a layout SaveAsXml wrote, asking deserializeContent for the content of each persist
		/// string; contents it returns null for are left out. A missing or malformed file throws.
		/// </summary>
		public void LoadFromXml(string fileName, DeserializeDockContent deserializeContent)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(fileName);
			XmlElement root = doc.DocumentElement;
			foreach (Control c in Controls)
			{
				DockArea area = c as DockArea;
				if (area != null && area.Splitter != null && root.HasAttribute(area.State.ToString()))
					area.Extent = int.Parse(root.GetAttribute(area.State.ToString()));
			}
			string lastPane = null;
			List<DockContent> active = new List<DockContent>();
			foreach (XmlElement e in root.SelectNodes("Content"))
			{
				DockContent content = deserializeContent(e.GetAttribute("PersistString"));
				if (content == null)
					continue;
				content.Place(this, (DockState)Enum.Parse(typeof(DockState), e.GetAttribute("State")), e.GetAttribute("Pane") != lastPane);
				lastPane = e.GetAttribute("Pane");
				if (bool.Parse(e.GetAttribute("Hidden")))
					content.Hide();
				else if (bool.Parse(e.GetAttribute("Active")))
					active.Add(content);
			}
			foreach (DockContent content in active)
				content.Activate();
		}
	}

	/// <summary>One side of the panel, or its middle: its panes side by side (top, bottom, middle) or stacked (left, right).</summary>
	internal class DockArea : Panel
	{
		internal DockState State { get; }
		internal Splitter Splitter { get; }

		internal DockArea(DockState state)
		{
			State = state;
			Dock = state == DockState.DockTop ? DockStyle.Top : state == DockState.DockBottom ? DockStyle.Bottom
				: state == DockState.DockLeft ? DockStyle.Left : state == DockState.DockRight ? DockStyle.Right : DockStyle.Fill;
			if (Dock != DockStyle.Fill)
			{
				Splitter = new Splitter { Dock = Dock, Visible = false };
				Visible = false;
				Size = new Size(260, 180);
			}
		}

		private bool Across => Dock != DockStyle.Left && Dock != DockStyle.Right;

		/// <summary>The width of a left or right area, the height of the others.</summary>
		internal int Extent
		{
			get { return Across ? Height : Width; }
			set { if (Across) Height = value; else Width = value; }
		}

		protected override void OnLayout(LayoutEventArgs e)
		{
			Rectangle r = DisplayRectangle;
			int n = Controls.Count;
			for (int i = 0; i < n; i++)
				Controls[i].Bounds = Across
					? Rectangle.FromLTRB(r.Left + r.Width * i / n, r.Top, r.Left + r.Width * (i + 1) / n, r.Bottom)
					: Rectangle.FromLTRB(r.Left, r.Top + r.Height * i / n, r.Right, r.Top + r.Height * (i + 1) / n);
		}

		/// <summary>The last pane of the area, or a new one at its end.</summary>
		internal DockPane Pane(bool newPane)
		{
			if (!newPane && Controls.Count > 0)
				return (DockPane)Controls[Controls.Count - 1];
			// Shown before the pane gets its page: under Mono a form put on a tab page inside a
			// hidden area stays blank once the area is shown.
			if (Splitter != null)
				Splitter.Visible = Visible = true;
			DockPane pane = new DockPane();
			Controls.Add(pane);
			return pane;
		}

		/// <summary>Drops empty panes; a side area shows only while it has panes.</summary>
		internal void Tidy()
		{
			for (int i = Controls.Count - 1; i >= 0; i--)
				if (((DockPane)Controls[i]).TabCount == 0)
					Controls[i].Dispose();
			if (Splitter != null)
				Splitter.Visible = Visible = Controls.Count > 0;
			PerformLayout();
		}
	}

	/// <summary>Contents shown as tabs; its context menu closes the selected one.</summary>
	internal class DockPane : TabControl
	{
		internal DockPane()
		{
			ContextMenuStrip = new ContextMenuStrip();
			ContextMenuStrip.Items.Add("Close", null, (s, e) => (SelectedTab?.Controls[0] as DockContent)?.Close());
		}
	}
}
