// Stand-in for the Indiefreaks framework's storage: the shared device keeps each container as a
// folder under $XDG_DATA_HOME (else ~/.local/share)/<application name>/ and really writes files.
using System;
using System.IO;

namespace Indiefreaks.Xna.Storage
{
    public class StorageManager
    {
        public StorageManager(string applicationName)
        {
            SharedDevice = new StorageDevice(applicationName);
        }

        public StorageDevice SharedDevice { get; private set; }
    }

    public class StorageDevice
    {
        private readonly string _applicationName;

        public StorageDevice(string applicationName)
        {
            _applicationName = applicationName;
        }

        public bool IsReady { get { return true; } }

        public bool FileExists(string container, string file)
        {
            return File.Exists(PathOf(container, file));
        }

        public void Load(string container, string file, Action<Stream> load)
        {
            using (Stream stream = File.OpenRead(PathOf(container, file)))
            {
                load(stream);
            }
        }

        public void Save(string container, string file, Action<Stream> save)
        {
            string path = PathOf(container, file);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (Stream stream = File.Create(path))
            {
                save(stream);
            }
        }

        public void Delete(string container, string file)
        {
            File.Delete(PathOf(container, file));
        }

        // Read at each call, so a changed XDG_DATA_HOME is followed.
        private string PathOf(string container, string file)
        {
            string data = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            if (string.IsNullOrEmpty(data))
            {
                data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share");
            }
            return Path.Combine(data, _applicationName, container, file);
        }
    }
}
