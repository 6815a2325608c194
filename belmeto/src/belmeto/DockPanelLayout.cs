using System.Collections.Generic;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace belmeto
{
    /// <summary>
    /// Default arrangements of the data windows, found by their persist strings.
    /// </summary>
    public static class DockPanelLayout
    {
        /// <summary>
        /// The data windows as tabs of one pane in the document area, the first one in front.
        /// </summary>
        public static void CustomDefaultLayout1(this DockPanel dockPanel, List<string> names)
        {
            Arrange(dockPanel, names, false);
        }

        /// <summary>
        /// Each data window in its own pane, side by side in the document area.
        /// </summary>
        public static void CustomDefaultLayout2(this DockPanel dockPanel, List<string> names)
        {
            Arrange(dockPanel, names, true);
        }

        private static void Arrange(DockPanel dockPanel, List<string> names, bool sideBySide)
        {
            // names may repeat (FrmMain adds them on every InitDockPanel), so each window is placed once.
            List<DockContent> placed = new List<DockContent>();
            foreach (string name in names)
            {
                foreach (DockContent content in dockPanel.Contents.ToArray())
                {
                    if (content.PersistString != name || placed.Contains(content))
                    {
                        continue;
                    }
                    if (sideBySide || placed.Count == 0)
                    {
                        content.DockTo(dockPanel, DockStyle.Fill);
                    }
                    else
                    {
                        // Hidden first, so that Show joins the first window's pane wherever it was.
                        content.Hide();
                        content.Show(dockPanel, DockState.Document);
                    }
                    placed.Add(content);
                }
            }
            if (placed.Count > 0)
            {
                placed[0].Activate();
            }
        }
    }
}
