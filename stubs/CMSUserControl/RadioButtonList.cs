// Small stand-in for the maker's user-control library (CMSUserControl), which is not served.
// Only the members belmeto's FrmConfig uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace CMSUserControl
{
    /// <summary>
    /// A column of radio buttons built by DataBind from the rows of DataSource, each showing its
    /// DisplayMember. RadioItemSeleted is raised when the user selects another button; setting
    /// SelectedIndex or calling SetItemChecked does not raise it.
    /// </summary>
    public class RadioButtonList : UserControl
    {
        public class SelectedEventArgs : EventArgs
        {
        }

        private readonly List<RadioButton> _buttons = new List<RadioButton>();
        private bool _setting;

        public event EventHandler<SelectedEventArgs> RadioItemSeleted;

        public object DataSource { get; set; }
        public string DisplayMember { get; set; }
        public string ValueMember { get; set; }

        private int RowHeight
        {
            get { return Font.Height + 6; }
        }

        public int PreferredHeight
        {
            get { return _buttons.Count * RowHeight + 2; }
        }

        public int SelectedIndex
        {
            get { return _buttons.FindIndex(b => b.Checked); }
            set { SetItemChecked(value, true); }
        }

        public void DataBind()
        {
            foreach (RadioButton rb in _buttons)
            {
                Controls.Remove(rb);
                rb.Dispose();
            }
            _buttons.Clear();
            IList items = ListBindingHelper.GetList(DataSource) as IList;
            if (items == null)
            {
                return;
            }
            foreach (object item in items)
            {
                PropertyDescriptor display = string.IsNullOrEmpty(DisplayMember) ? null : TypeDescriptor.GetProperties(item).Find(DisplayMember, true);
                RadioButton rb = new RadioButton();
                rb.Text = Convert.ToString(display == null ? item : display.GetValue(item));
                rb.SetBounds(2, 1 + _buttons.Count * RowHeight, Math.Max(1, Width - 4), RowHeight);
                rb.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
                rb.CheckedChanged += Item_CheckedChanged;
                _buttons.Add(rb);
                Controls.Add(rb);
            }
        }

        public void SetItemChecked(int index, bool isChecked)
        {
            _setting = true;
            for (int i = 0; i < _buttons.Count; i++)
            {
                if (i == index)
                {
                    _buttons[i].Checked = isChecked;
                }
                else if (isChecked)
                {
                    _buttons[i].Checked = false;
                }
            }
            _setting = false;
        }

        private void Item_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton rb = (RadioButton)sender;
            if (_setting || !rb.Checked)
            {
                return;
            }
            SetItemChecked(_buttons.IndexOf(rb), true);
            if (RadioItemSeleted != null)
            {
                RadioItemSeleted(this, new SelectedEventArgs());
            }
        }
    }
}
