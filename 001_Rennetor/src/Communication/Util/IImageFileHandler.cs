namespace Communication.Util
{
    /// <summary>
    /// Creates image files of equations for the server.
    /// </summary>
    public interface IImageFileHandler
    {
        ImageInfo CreateEquationImageFile(string filePath, string equation);
    }

    /// <summary>
    /// Size and resolution of a created image file, or the error that stopped it.
    /// </summary>
    public class ImageInfo
    {
        public int Width { get; set; }

        public int Height { get; set; }

        public int Dpi { get; set; }

        public string ErrorString { get; set; }
    }
}
