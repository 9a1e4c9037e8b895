/*
 * Finds the images that an assembly carries as WPF resources under Images/ and loads them.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Agilent.CyvaVik.UI.Infrastructure
{
    public static class ResourceHelper
    {
        /// <summary>pack://application:,,,/&lt;assembly&gt;;component/Images/&lt;name&gt; (".png" added when the name has no extension).</summary>
        public static Uri BuildImageUri(Assembly assembly, string imageName)
        {
            if (!Path.HasExtension(imageName))
                imageName += ".png";
            return new Uri(string.Format("pack://application:,,,/{0};component/Images/{1}", assembly.GetName().Name, imageName), UriKind.Absolute);
        }

        /// <summary>The image at <paramref name="uri"/>, or null when no image is named.</summary>
        public static ImageSource LoadResourceImage(Uri uri)
        {
            if (uri == null)
                return null;
            var image = new BitmapImage(uri);
            image.Freeze();
            return image;
        }

        public static ImageSource LoadResourceImage(Assembly assembly, string imageName)
        {
            return LoadResourceImage(BuildImageUri(assembly, imageName));
        }
    }
}
