using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace IxbeRo.Sync
{
  /// <summary>
  /// Sync request that puts the agent number and parameters in the URL and posts TableSetJson when
  /// it is non-empty.
  /// </summary>
  internal class RenreLioServiceSyncRequest : BootstrapRequestInfo
  {
    public string Controller = "PDA";
      public string Action;
      public Uri ServiceUri;
      internal T RunRequest<T>()
      {
          // Agent number then query, e.g. agent 123 gives
          // "123?SecretaryPIN=...&TableName=Applications&IsSqlCe=False".
          string extraUrlParams = AgentNumber + ExtraParameters();
          var postItems = new Dictionary<string, string>();
          if (!string.IsNullOrEmpty(TableSetJson))
              postItems.Add("TableSetJson", TableSetJson);
          var req =
              new RenreLioServiceRequest
                  {
                      ServiceUri = ServiceUri,
                      Controller = Controller,
                      Action = Action,
                      ExtraUrlParameters = extraUrlParams,
                      PostItems = postItems
                  };
          return req.RunRequest<T>();
      }

      /// <summary>
      /// Same URL and form as RunRequest, but the response is written to a file instead of parsed.
      /// </summary>
      public FileInfo WriteFile(FileInfo file)
      {
          string extraUrlParams = AgentNumber + ExtraParameters();
          var postItems = new Dictionary<string, string>();
          if (!string.IsNullOrEmpty(TableSetJson))
              postItems.Add("TableSetJson", TableSetJson);
          var serviceRequest = new RenreLioServiceRequest
          {
              ServiceUri = ServiceUri,
              Controller = Controller,
              Action = Action,
              ExtraUrlParameters = extraUrlParams,
              PostItems = postItems
          };
         return  serviceRequest.BuildWebRequest().DownloadFileOverwrittingExisting(directory: null, file: file);

      }

      private string ExtraParameters()
      {
          // Pairs whose value is null or empty are left out.
          var result = String.Join("&", new[]
            { 
                P("SecretaryPIN", SecretaryPIN), 
                P("TableName", this.TableName),
                P("IsSqlCe", this.IsSqlCe.ToString())
            }
            .Where(fld => !string.IsNullOrEmpty(fld.Value))
            .Select(fld => fld.Key + "=" + fld.Value).ToArray());

          if (!string.IsNullOrEmpty(result))
              return "?" + result;
          return null;
      }

      private KeyValuePair<string, string> P(string k, string v)
      {
          return new KeyValuePair<string, string>(k, v);
      }
  }
}
