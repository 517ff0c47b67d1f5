using System.Net;
using System.IO;
using System.Collections.Generic;

namespace System
{
	public static class WebRequestEx 
	{
		/// <summary>
		/// The file name comes from the Content-Disposition header with the "attachment; filename="
		/// prefix stripped. A missing header throws, and quoted names keep their quotes.
		/// </summary>
		public static FileInfo DownloadFileOverwrittingExisting (this WebRequest req, DirectoryInfo directory, FileInfo file = null) {
			var response = req.GetResponse ();
			var contentDisposition = response.Headers ["Content-Disposition"];
			int removeCount = "attachment; filename=".Length;
			var nowFileName = contentDisposition.Remove (0, removeCount);
			file = file ?? new FileInfo (Path.GetFileName (nowFileName));
			if (directory != null) {
				// Only the file name of any given file is kept; it is re-rooted under the
				// directory.
				file = new FileInfo (Path.Combine (directory.FullName, file.Name));
				if (!directory.Exists)
					directory.Create ();
			}
			// Deletes the old file first so the download replaces it.
			if (file.Exists)
				file.Delete ();
			using (var fileStream = file.Create ()) 
			using (var stream = response.GetResponseStream ()) { 
				stream.CopyStreamTo (fileStream);
				stream.Close ();
				fileStream.Close (); 
			}
			file.Refresh ();
			return file;
		}
	}
}
