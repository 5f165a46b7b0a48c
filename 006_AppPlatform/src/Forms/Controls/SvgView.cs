using System.Xml.Linq;
using Xamarin.Forms;

namespace App.Platform.Forms.Controls
{
    /// <summary>
    /// Draws an SVG document; assigning SourceXml again, even the same document, redraws it.
    /// </summary>
    public class SvgView : Frame
    {
        private XDocument _sourceXml;

        public XDocument SourceXml
        {
            get => _sourceXml;
            set
            {
                _sourceXml = value;
                OnPropertyChanged();
            }
        }

        public Aspect Aspect { get; set; }
    }
}
