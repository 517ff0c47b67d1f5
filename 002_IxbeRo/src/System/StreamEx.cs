using System.IO;

using Android.Util;

namespace System
{
	public static class StreamEx
	{
		/// <summary>
		/// The output is pre-sized to the input's length when the input can tell it (a download
		/// stream cannot), and it progress-logs every 499 chunks of 4 KB.
		/// </summary>
		public static void CopyStreamTo (this Stream input, Stream output) {
			byte[] buffer = new byte [4096];
			int len;
			var total = input.CanSeek ? input.Length : 0;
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
