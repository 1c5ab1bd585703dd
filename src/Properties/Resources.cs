namespace Dralaren.GarmeNex.MSSearchProcess.Properties
{
    /// <summary>
    /// The plug-in's images.
    /// </summary>
    internal class Resources
    {
        // A blank placeholder for the error icon of the results panel.
        internal static System.Drawing.Bitmap ErrorImage
        {
            get { return new System.Drawing.Bitmap(16, 16); }
        }
    }
}
