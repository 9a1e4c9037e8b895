/*
 * Stand-in for the ribbon tools of the Infragistics WPF controls (Infragistics.Windows.Ribbon):
 * ButtonTool is a WPF Button showing its LargeImage above its Caption; MenuTool is a WPF MenuItem
 * whose header is its Caption and whose icon is its LargeImage, with the buttons as its items.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Infragistics.Windows.Ribbon
{
    public class ButtonTool : Button
    {
        public static readonly DependencyProperty CaptionProperty =
            DependencyProperty.Register("Caption", typeof(string), typeof(ButtonTool));

        public static readonly DependencyProperty LargeImageProperty =
            DependencyProperty.Register("LargeImage", typeof(ImageSource), typeof(ButtonTool));

        public ButtonTool()
        {
            var image = new Image { Width = 32, Height = 32 };
            image.SetBinding(Image.SourceProperty, new Binding("LargeImage") { Source = this });
            var caption = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center };
            caption.SetBinding(TextBlock.TextProperty, new Binding("Caption") { Source = this });
            var content = new StackPanel();
            content.Children.Add(image);
            content.Children.Add(caption);
            Content = content;
        }

        public string Caption
        {
            get { return (string)GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }

        public ImageSource LargeImage
        {
            get { return (ImageSource)GetValue(LargeImageProperty); }
            set { SetValue(LargeImageProperty, value); }
        }
    }

    public class MenuTool : MenuItem
    {
        public static readonly DependencyProperty CaptionProperty =
            DependencyProperty.Register("Caption", typeof(string), typeof(MenuTool));

        public static readonly DependencyProperty LargeImageProperty =
            DependencyProperty.Register("LargeImage", typeof(ImageSource), typeof(MenuTool));

        public MenuTool()
        {
            SetBinding(HeaderProperty, new Binding("Caption") { Source = this });
            var image = new Image { Width = 32, Height = 32 };
            image.SetBinding(Image.SourceProperty, new Binding("LargeImage") { Source = this });
            Icon = image;
        }

        public string Caption
        {
            get { return (string)GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }

        public ImageSource LargeImage
        {
            get { return (ImageSource)GetValue(LargeImageProperty); }
            set { SetValue(LargeImageProperty, value); }
        }

        /// <summary>The stand-in has no gallery, so there is no preview to show or hide.</summary>
        public bool ShouldDisplayGalleryPreview { get; set; }
    }
}
