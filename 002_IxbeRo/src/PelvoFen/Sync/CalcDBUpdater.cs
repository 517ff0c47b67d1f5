using System;
using System.IO;
using IxbeRo.Sync;

namespace PelvoFen.Sync
{
	public class CalcDBUpdater
	{
		private readonly AutoUpdateWebService _svc;
		private FileInfo _localFilePath;
		private Version _currentVersion;
		private Action<Version> _setNewVersion;
		private readonly ILogger _logger;

		public CalcDBUpdater (AutoUpdateWebService svc, FileInfo localFilePath, Version currentVersion, Action<Version> setNewVersion, ILogger logger)
		{
			_svc = svc;
			_localFilePath = localFilePath;
			_currentVersion = currentVersion;
			_setNewVersion = setNewVersion;
			_logger = logger;
		}

		/// <summary>
		/// Downloads only when no version is known, the file is missing, or the server has a newer
		/// version.
		/// </summary>
		public void Update ()
		{
			var latestVersion = _svc.Version ();
			// A fresh FileInfo so that Exists reflects the disk now rather than a cached state.
			_localFilePath = new FileInfo (_localFilePath.FullName);
			if (_currentVersion == null || !_localFilePath.Exists || latestVersion > _currentVersion) {
				//write to temporary location and then move over top of current location
				FileInfo dwnloaded = new FileInfo (_localFilePath.FullName + ".download");
				_logger.Info (String.Format ("about to write to file {0}", dwnloaded.FullName));
				dwnloaded = _svc.WriteFile (dwnloaded);
				_logger.Info (String.Format ("CalcDbUpdater.Update => {0} exists = {1}", dwnloaded.FullName, dwnloaded.Exists));
				if (_localFilePath.Exists) {
					_logger.Info (String.Format ("CalcDbUpdater.Update => _localFilePath.Exists = {0}", _localFilePath.Exists));
					_localFilePath.Delete ();
				}
				_logger.Info (String.Format ("moving from {0} to {1}", dwnloaded.FullName, _localFilePath.FullName));
				// The version is recorded only after the move, so a failed download leaves the old
				// version in place for a retry.
				dwnloaded.MoveTo (_localFilePath.FullName);
				_setNewVersion (latestVersion);
				_currentVersion = latestVersion;
			}
		}
	}
}
