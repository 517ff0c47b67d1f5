namespace IxbeRo.Sync
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Net;
  using System.Text;
  using Android.Util;


    /// <summary>
    /// Posts form values to ServiceUri/Controller.aspx/Action/ExtraUrlParameters and parses the
    /// response as JSON.
    /// </summary>
    public class RenreLioServiceRequest
  {
      public string Controller;
      public string Action;
      public string ExtraUrlParameters = null;
      public IEnumerable<KeyValuePair<string, string>> PostItems = null;
      public Uri ServiceUri;
      public const string CONTROLLER_EXTENSION = ".aspx";

      /// <summary>
      /// A JSON parse failure is logged and rethrown as an ApplicationException without the
      /// original exception.
      /// </summary>
      public T RunRequest<T>()
      {
          var output = ExecuteRequest(BuildURI(), GetPostItems());
          
          try
          {
              return output.FromJson<T>();
          }
          catch (Exception ex)
          {
              Log.Info("renrelio","json.FromJson<T> Exception : {0}, {1}",ex.Message, ex.StackTrace);
              throw new ApplicationException("UnRecoverable exception. Abort");
          }
      }

       public WebRequest BuildWebRequest()
       {
           return Build(BuildURI(), GetPostItems());
       }

      /// <summary>
      /// Always sends a POST, even with no items, as an empty form. Transport errors become an
      /// ApplicationException.
      /// </summary>
      private string ExecuteRequest(Uri url, KeyValuePair<string, string>[] postItems = null)
      {
          byte[] result = new byte[0] { };
      
          try
          {
              using (var client = new WebClient())
              {
                  var count = postItems != null? postItems.Count() : 0;

                  System.Collections.Specialized.NameValueCollection values =
                      new System.Collections.Specialized.NameValueCollection(count);

                  if (count > 0)
                  {
                      var result1 = String.Join("&", postItems.Select(item => string.Format("{0}={1}", item.Key, item.Value)).ToArray());

                      foreach (var x in postItems)
                      {
                          values.Add(x.Key, x.Value);
                      }
                  }

                  result = client.UploadValues(url, "POST", values);

                  Log.Info("renrelio", "response from the post received. about to get string");

          

                  client.Dispose();
              }
          }
          catch (Exception ex)
          {
              Log.Info("renrelio", "client.UploadData Exception : {0}, {1}", ex.Message, ex.StackTrace);
              throw new ApplicationException("UnRecoverable. Abort");
          }
          try
          {

                Log.Info("renrelio", "response size : {0}", result.Length);

                // Responses over 50,000 bytes are decoded chunk by chunk through one Decoder. The
                // Decoder carries a multi-byte UTF-8 sequence that is split across a chunk
                // boundary into the next chunk. Example: 120,000 bytes decode as 50,000 + 50,000 +
                // 20,000.
                var chunkSize = 50 * 1000;

                if (result.Length > chunkSize)
                {
                    StringBuilder sb = new StringBuilder();
                    Console.WriteLine("Before Chunking : Total Memory: {0} MB", GC.GetTotalMemory(false) / 1000000L);
                    var decoder = Encoding.UTF8.GetDecoder();
                    for (int i = 0 ; i < result.Length ; )
                    {
                        // The last chunk takes only the remaining bytes.
                        var maxNumberOfBytes = (i + chunkSize) > result.Length ? result.Length - i : chunkSize; 

                        // Flush only on the last chunk, so a trailing incomplete sequence is
                        // resolved once at the end.
                        var flush = i + maxNumberOfBytes >= result.Length;
                        var chars = new char[decoder.GetCharCount(result, i, maxNumberOfBytes, flush)];
                        decoder.GetChars(result, i, maxNumberOfBytes, chars, 0, flush);
                        sb.Append(chars);
                        Log.Info("renrelio", "added a chunk from {0} to {1}", i, maxNumberOfBytes);

                        i += chunkSize;
                    }
                    Console.WriteLine("After Chunking : Total Memory: {0} MB", GC.GetTotalMemory(false) / 1000000L);
                    
                    return sb.ToString();
                }
                return ( Encoding.UTF8.GetString(result));
                
             
          }
          catch (Exception ex)
          {
              Log.Info("renrelio", "Encoding.ASCII.GetString Exception : {0}, {1}", ex.Message, ex.StackTrace);
              throw new ApplicationException("UnRecoverable. Abort");
          }
      }
      


    /// <summary>
    /// The body is written here, at build time. Without post items the request keeps its default
    /// method and has no body.
    /// </summary>
    private static WebRequest Build(Uri url, KeyValuePair<string, string>[] postItems)
    {
      WebRequest webRequest = WebRequest.Create(url);

        if (postItems!= null&&postItems.Length >= 1)
        {

            var postData = string.Join("&",
                                       postItems.Select(item => WebUtility.UrlEncode(item.Key) + "=" + WebUtility.UrlEncode(item.Value))
                                           .ToArray());

            // false omits the byte order mark, so ContentLength matches the bytes actually sent.
            var enc = new UTF8Encoding(false);
            byte[] sendBytes = enc.GetBytes(postData);

            webRequest.Method = "POST";
            webRequest.ContentType = @"application/x-www-form-urlencoded";
            webRequest.ContentLength = sendBytes.Length;

            using (var requestStream = webRequest.GetRequestStream())
            {
                requestStream.Write(sendBytes, 0, sendBytes.Length);

                requestStream.Close();
            }
        }
        return webRequest;
    }

    private KeyValuePair<string, string>[] GetPostItems()
    {
        if (PostItems != null)
            return PostItems.ToArray();
        return null;

    }
    
    private Uri BuildURI()
    {
      string path = null;
      // Action is appended only when Controller is set, and the extras only when Action is set.
      if (!string.IsNullOrEmpty(Controller))
      {
        path = Controller + CONTROLLER_EXTENSION;
        if (!string.IsNullOrEmpty(Action))
        {
          path += "/" + Action;
          if (!string.IsNullOrEmpty(ExtraUrlParameters))
          {
            path += "/" + ExtraUrlParameters;
          }
        }
      }
      // ServiceUri must end with "/" or the relative path replaces its last segment. SyncSettings
      // guarantees the trailing slash.
      var url = new Uri(ServiceUri, path);
       // Only the path is logged; the query string, which carries SecretaryPIN, is left out.
       Log.Info("renrelio", "Final-ServiceRequest=> " + url.GetLeftPart(UriPartial.Path));
      return url;
    }
  }
}
