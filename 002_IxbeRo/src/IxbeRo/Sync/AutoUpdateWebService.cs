using System;
using System.IO;

namespace IxbeRo.Sync
{
    public class AutoUpdateWebService
    {
        private readonly SyncSettings _settings;
        private readonly string _action;

        /// <summary>
        /// The action name chooses the platform installer: by default "AndroidVersion" for the
        /// version check and "Android" for the package download.
        /// </summary>
        public AutoUpdateWebService(SyncSettings settings, string action = "Android")
        {
            _settings = settings;
            _action = action;
        }

        public Version Version()
        {
            return new RenreLioServiceRequest()
            {
                ServiceUri = _settings.ServiceUri,
                Controller = "Installer",
                Action = _action + "Version"
            }.RunRequest<Version>();
        }

        /// <summary>
        /// Downloads the installer into the given file and replaces any file already there. It
        /// returns whatever the download helper returns.
        /// </summary>
        public FileInfo WriteFile(FileInfo file)
        {
            return new RenreLioServiceRequest()
            {
                ServiceUri = _settings.ServiceUri,
                Controller = "Installer",
                Action = _action
            }
            .BuildWebRequest()
            .DownloadFileOverwrittingExisting(null, file);
        }
    }
}
