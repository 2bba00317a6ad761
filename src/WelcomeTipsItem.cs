using AlriRex.WndMain.ViewModels;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows.Media.Imaging;

namespace AlriRex
{
    // ==================================================================================
    public class WelcomeTipsItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public string DescriptionFileName { get; }  // Path of the description file
        public string Label { get; }                // Label for display purpose
        public string BodyText { get; }             // The .md text body
        public string MoreInfoURI { get; }          // URI to the .md with more infos
        public string ImageFileName { get; }        // The name of the attached image
        public string ImageURI { get; }             // .. with full path
        public int ImageWidth { get; }              // The image size as defined in the .md
        public int ImageHeight { get; }

        // ------------------------------------------------------------------------------
        // Returns the image as a bitmap
        public BitmapImage ImagePic
        {
            get
            {
                return HelperFunctions.GetImageFileAsBitmap(ImageURI, "");
            }
        }

        // ------------------------------------------------------------------------------
        public WelcomeTipsItem(string descriptionFileName)
        {
            DescriptionFileName = descriptionFileName;
            // Read the file description and retrieve its data
            try
            {
                using (FileStream fs = File.OpenRead(descriptionFileName))
                {
                    using (StreamReader sr = new StreamReader(fs, Encoding.UTF8, true))
                    {
                        int lineCount = 1;
                        string line;
                        while ((line = sr.ReadLine()) != null)
                        {
                            if (lineCount == 1)
                                Label = line;
                            else if (lineCount == 2)
                                MoreInfoURI = line;
                            else if (lineCount == 3)
                            {
                                // There are multiple options
                                ImageWidth = Markdown.ParseImageSizeAttrib(line, "Width");
                                ImageHeight = Markdown.ParseImageSizeAttrib(line, "Height");
                                line = Markdown.RemoveAttrib(line, "Width");
                                line = Markdown.RemoveAttrib(line, "Height");
                                if (!string.IsNullOrEmpty(line))
                                {
                                    ImageFileName = line;
                                    // Images are looked up in the tornevan folder under the game
                                    // root path.
                                    ImageURI = VELVETRAConfigData.Obj.RBRRootPath + "\\tornevan\\" + line;
                                    // The image is decoded only when neither size is given. If
                                    // just one is given, the other stays 0.
                                    if (ImageWidth == 0 && ImageHeight == 0 && File.Exists(ImageURI))
                                    {
                                        // If the image size is not provided by the md body text, we are getting it there..
                                        using (var stream = File.OpenRead(ImageURI))
                                        {
                                            var imageDecoder = BitmapDecoder.Create(stream, BitmapCreateOptions.IgnoreColorProfile, BitmapCacheOption.Default);
                                            var frame = imageDecoder.Frames[0];     // Assumption, it has only one frame
                                            ImageWidth = frame.PixelWidth;
                                            ImageHeight = frame.PixelHeight;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Body lines are joined with CRLF, without a trailing newline.
                                BodyText += (string.IsNullOrEmpty(BodyText) ? "" : "\r\n") + line;
                            }
                            lineCount++;
                        }
                    }
                }
            }
            catch
            {
                // Fails, are you surprised ?
            }
        }

        // ------------------------------------------------------------------------------
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
