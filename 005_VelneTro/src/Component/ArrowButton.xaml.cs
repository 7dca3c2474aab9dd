/*
 * Code-behind for a button control whose constructor only loads its XAML-defined layout through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace VelneTro.Component
{
    public partial class ArrowButton
    {
        public ArrowButton()
        {
            InitializeComponent();
        }
    }
}
