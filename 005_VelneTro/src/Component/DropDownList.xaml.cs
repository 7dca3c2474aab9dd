/*
 * Drop-down built from a key/text dictionary. DataBind turns each DataSource entry into a
 * ListBoxItem whose Tag holds the key and whose Content holds the text, and the selection is read
 * or set through those Tags. Selection changes are relayed as SelectedIndexChanged.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace VelneTro.Component
{
    /// <summary>
    /// DropDownList.xaml 的交互逻辑
    /// </summary>
    public partial class DropDownList : UserControl
    {
        public Dictionary<string, string> DataSource
        {
            get { return dataSource; }
            set { dataSource = value; }
        }

        private Dictionary<string, string> dataSource = new Dictionary<string, string>();

        public string SelectedValue
        {
            get
            {
                // Throws when nothing is selected, since SelectedItem is then null.
                return ((ListBoxItem)cb.SelectedItem).Tag.ToString();
            }

            set
            {
                // Picks the first item whose Tag equals value by ordinal string comparison; with
                // no match the selection stays as it was.
                foreach (ListBoxItem item in cb.Items)
                {
                    if (string.Equals(item.Tag.ToString(), value))
                    {
                        cb.SelectedItem = item;
                        selectedValue = value;
                        break;
                    }
                }
            }
        }

        public string SelectedText
        {
            get { return ((ListBoxItem)cb.SelectedItem).Content.ToString(); }
        }

        private string selectedValue;

        public event EventHandler SelectedIndexChanged;

        public DropDownList()
        {
            this.InitializeComponent();
        }

        public void DataBind()
        {
            cb.Items.Clear();
            ListBoxItem NewItem;
            foreach (string key in dataSource.Keys)
            {
                NewItem = new ListBoxItem();
                NewItem.Tag = key;
                NewItem.Content = dataSource[key];
                cb.Items.Add(NewItem);
            }

            // Selecting index 0 raises SelectionChanged, so subscribers hear SelectedIndexChanged
            // during a bind.
            if (cb.SelectedIndex == -1 && cb.Items.Count > 0)
            {
                cb.SelectedIndex = 0;
            }
        }

        private void cb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SelectedIndexChanged != null)
            {
                // The sender passed on is the inner list control, not this DropDownList.
                SelectedIndexChanged(sender, new EventArgs());
            }
        }
    }
}
