namespace Torritix.Obviria.Configuration.Storage
{
    /// <summary>
    /// Values under one registry key, such as HKLM\SOFTWARE\Key.
    /// </summary>
    public class RegistryStorage
    {
        private readonly string _path;

        public RegistryStorage(string path)
        {
            _path = path;
        }

        public object GetValue(string name)
        {
            return FrameworkCore.Storage.Registry.GetValue(_path + "\\" + name, null);
        }
    }
}
