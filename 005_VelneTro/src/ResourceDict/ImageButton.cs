using System.Windows.Controls;

namespace VelneTro.ResourceDict
{
    /// <summary>
    /// A plain button; pages put their picture or text in its content and use Tag for their own
    /// data, e.g. the scheme id of a list item.
    /// </summary>
    public class ImageButton : Button
    {
    }
}
