/*
 * Shows one RadioButton per DataSource entry, with the int key stored in Tag and the string value
 * as the caption. The chosen key is kept as an int, and ItemSelected is raised both on a user
 * click and when SelectedValue is set in code. DataBind must run after DataSource is set and
 * before SelectedValue, so that the buttons exist to be checked.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace VelneTro.Component
{
    public partial class RadioButtonList : UserControl
    {
        int selectedValue = 0;
        Dictionary<int, string> dataSource = null;

        public int SelectedValue
        {
            get { return selectedValue; }
            set
            {
                // Checks any button whose Tag equals the value. If none matches, the value is
                // still stored and the event still fires.
                for(int i=0;i<windowStyleSelector.Items.Count;i++)
                {
                    int iscid = selectedValue = (int)(((RadioButton)windowStyleSelector.Items[i]).Tag);
                    if (iscid == value)
                    {
                        ((RadioButton)windowStyleSelector.Items[i]).IsChecked = true;
                    }
                }

                selectedValue = value;
                // Fires even when the value is unchanged, with a new object as sender rather than
                // this control.
                if (ItemSelected != null)
                    ItemSelected(new object(), new EventArgs());
            }
        }

        public Dictionary<int, string> DataSource
        {
            get { return dataSource; }
            set { dataSource = value; }
        }

        public event EventHandler ItemSelected;



        private void RadioButton_Click(object sender, RoutedEventArgs e)
        {
            RadioButton rbtn = (RadioButton)sender;
            // Tag holds the int key set in DataBind, read back here through its string form.
            selectedValue = int.Parse(rbtn.Tag.ToString());
            if (ItemSelected != null) ItemSelected(sender, new EventArgs());

        }

        public RadioButtonList()
        {
            InitializeComponent();
        }

        public void DataBind()
        {
            // A null or empty source leaves the existing buttons untouched.
            if (dataSource == null || dataSource.Count == 0) return;

            // Clearing first keeps repeated DataBind calls from adding duplicate buttons.
            windowStyleSelector.Items.Clear();
            foreach (KeyValuePair<int, string> kvp in dataSource)
            {
                RadioButton rbtn = new RadioButton();
                rbtn.Tag = kvp.Key;
                rbtn.Content = kvp.Value;
                rbtn.Click += new RoutedEventHandler(RadioButton_Click);
                windowStyleSelector.Items.Add(rbtn);
            }
        }
    }
}
