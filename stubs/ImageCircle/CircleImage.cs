// Stand-in for ImageCircle.Forms.Plugin's CircleImage: an Image with a border; the phone's renderer,
// which is not rebuilt here, would draw it round.
using Xamarin.Forms;

namespace ImageCircle.Forms.Plugin.Abstractions
{
    public class CircleImage : Image
    {
        public Color BorderColor { get; set; }
        public int BorderThickness { get; set; }
    }
}
