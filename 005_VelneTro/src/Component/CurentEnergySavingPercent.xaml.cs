/*
 * Draws a percentage as five tree images in FiveTreeGrid. Setting Percent rounds the value up to a
 * count of tens and redraws through PrintTree: each pair of tens becomes a Tree1 image, a leftover
 * single ten becomes one Tree2 image, and Tree3 images fill the rest of columns 1 to 5.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace VelneTro.Component
{
    public partial class CurentEnergySavingPercent
    {
        private string tooltipStr = "当前电源方案节能指数为{P%}";
        private int _percent;

        public int Percent
        {
            get { return _percent; }
            set
            {
                _percent = value;
                // Ceiling of value/10: 45 gives 4 remainder 5, so 5; 40 gives 4; 100 gives 10.
                PrintTree(value % 10 > 0 ? value / 10 + 1 : value / 10);
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public CurentEnergySavingPercent()
        {
            InitializeComponent();
        }

        /// <summary>
        /// num is a count of tens, so any num from 0 to 10 yields exactly five images; e.g. 5 gives
        /// Tree1 in columns 1-2, Tree2 in column 3 and Tree3 in columns 4-5.
        /// </summary>
        private void PrintTree(int num)
        {
            // Clearing first keeps repeated Percent sets from stacking images.
            FiveTreeGrid.Children.Clear();
            for (int i = 0; i < num / 2; i++)
            {
                Image treeImg = new Image();
                treeImg.Height = 57;
                treeImg.Width = 40;
                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.UriSource = new Uri("/ResourceIncluded/Image/Tree1.png", UriKind.Relative);
                bitmapImage.EndInit();
                treeImg.Source = bitmapImage;
                FiveTreeGrid.Children.Add(treeImg);
                Grid.SetColumn(treeImg, i + 1);
            }
            if (num % 2 == 1)
            {
                Image treeImg = new Image();
                treeImg.Height = 57;
                treeImg.Width = 40;
                BitmapImage bitmapImage = new BitmapImage();
                int m = (num - 1) / 2 + 1;
                bitmapImage.BeginInit();
                bitmapImage.UriSource = new Uri("/ResourceIncluded/Image/Tree2.png", UriKind.Relative);
                bitmapImage.EndInit();
                treeImg.Source = bitmapImage;
                FiveTreeGrid.Children.Add(treeImg);
                Grid.SetColumn(treeImg, m);
            }
            // Starts after the Tree1 and Tree2 slots; columns are offset by one, so index i lands
            // in column i+1.
            for (int i = num / 2 + num % 2; i < 5; i++)
            {
                Image treeImg = new Image();
                treeImg.Height = 57;
                treeImg.Width = 40;
                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.UriSource = new Uri("/ResourceIncluded/Image/Tree3.png", UriKind.Relative);
                bitmapImage.EndInit();
                treeImg.Source = bitmapImage;
                FiveTreeGrid.Children.Add(treeImg);
                Grid.SetColumn(treeImg, i + 1);
            }
        }
    }
}
