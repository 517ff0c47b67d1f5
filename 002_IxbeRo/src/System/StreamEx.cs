using System.IO;

using Android.Util;

namespace System
{
	public static class StreamEx
	{
		/// <summary>
		/// Needs a seekable input, since Length is read first. The output is pre-sized to that
		/// length, and it progress-logs every 499 chunks of 4 KB.
		/// </summary>
		public static void CopyStreamTo (this Stream input, Stream output) {
			byte[] buffer = new byte [4096];
			int len;
			var total = input.Length;
			Log.Info ("renrelio", string.Format ("total input stream length = {0}", total));
			output.SetLength (total);
			int count = 0;
			int totalLen = 0;
			while ((len = input.Read (buffer, 0, buffer.Length)) > 0) {
				totalLen += len;
				if (count % 499 == 0) {
					Log.Info ("renrelio", string.Format ("still copying from stream to stream counter = {0}, length = {1}", count, totalLen));
				}
				output.Write (buffer, 0, len);
				count++;
			}
		}
	}
}
