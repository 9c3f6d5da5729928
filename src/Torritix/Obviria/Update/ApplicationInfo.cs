namespace Torritix.Obviria.Update
{
    /// <summary>
    /// The application that a notification is about.
    /// </summary>
    public class ApplicationInfo
    {
    }
}
