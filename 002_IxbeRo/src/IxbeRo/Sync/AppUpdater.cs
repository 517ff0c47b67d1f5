using System;
using PelvoFen;
using System.IO;

namespace IxbeRo.Sync
{
	public class AppUpdater
	{
		readonly AutoUpdateWebService svc;
		FileInfo localFilePath;
		readonly Version currentVersion;
		readonly PelvoFen.ILogger logger;
		public event Action AppUpdateDownloaded;

		public AppUpdater (AutoUpdateWebService svc, FileInfo localFilePath, Version currentVersion, PelvoFen.ILogger logger)
		{
			this.svc = svc;
			this.localFilePath = localFilePath;
			this.currentVersion = currentVersion;
			this.logger = logger;
		}

		public void Update() {
			var serverVersion = svc.Version ();
			logger.Info (string.Format("server app version {0} Vs app version {1}", serverVersion, currentVersion));
            // A fresh FileInfo rereads the file's state from disk, so the Exists check below does
            // not rely on a stale cached value.
            localFilePath = new FileInfo(localFilePath.FullName);
            // The server's version has all four parts; a part missing from the app's version name counts as 0.
            bool needToDownload = currentVersion == null || serverVersion > new Version(currentVersion.Major, currentVersion.Minor, Math.Max(0, currentVersion.Build), Math.Max(0, currentVersion.Revision));
            logger.Info(string.Format("bool needToDownload = {0}", needToDownload));
			if(needToDownload) {				
				// Download into a sibling file with an MMddyyHHmmss timestamp suffix, so the
				// current file stays untouched until the download finishes.
				var downloadFile = new FileInfo(localFilePath.FullName + 
				                                string.Format(".{0}", DateTime.Now.ToString("MMddyyHHmmss")));
                logger.Info(string.Format("about to write to file {0}", downloadFile.FullName));
				downloadFile = svc.WriteFile(downloadFile);
                logger.Info(string.Format("AppUpdater.Update => {0} exists = {1}", downloadFile.FullName, downloadFile.Exists));
				// MoveTo throws if the destination exists, so the old file is removed first.
				if(localFilePath.Exists) {
                    logger.Info(string.Format("AppUpdater.Update => _localFilePath.Exists = {0}", localFilePath.Exists));
					localFilePath.Delete();
				}
                logger.Info(string.Format("moving from {0} to {1}",                                           
                                          downloadFile.FullName, 
                                          localFilePath.FullName));
				downloadFile.MoveTo(localFilePath.FullName);
                // Raised only once the new file sits at the original path.
                AppUpdateDownloaded.RaiseIfNotNull();
			}
		}
	}
}
