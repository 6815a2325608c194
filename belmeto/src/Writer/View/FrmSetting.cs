/*
 * An empty settings form that only loads its designer layout.
 */
using System.IO.Ports;
using System.Windows.Forms;

namespace Writer.View
{
	public partial class FrmSetting : Form
	{
		public FrmSetting()
		{
			InitializeComponent();
		}

	}
}
