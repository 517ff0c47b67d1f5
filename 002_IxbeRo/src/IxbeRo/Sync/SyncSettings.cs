namespace IxbeRo.Sync
{
  using System;

  /// <summary>
  /// Holds the service URL with a trailing slash and persists every change through saveURL.
  /// </summary>
  public class SyncSettings
  {
    private readonly Action<string> _saveURL;
    private const string DEFAULT_SERVICE_NAME = "RenreLioServ";
    private Uri _serviceUri;
    public static SyncSettings FactoryCreate(PelvoFen.IAppPreferences appPreferences)
    {
        return new SyncSettings(appPreferences.getServiceUrl(), appPreferences.setServiceUrl);
    }
    public SyncSettings(string initialURL, Action<string> saveURL)
    {
      _saveURL = saveURL;
      try
      {
        _serviceUri = EnsureEndsWithSlash(new Uri(initialURL));
      }
      catch
      {
        // An unparsable initial URL leaves ServiceUri null instead of throwing.
        _serviceUri = null;
      }
    }

    public string ServiceUriSmart
    {
      get
      {
        var value = ServiceUri;
        if (value != null)
        {
          // The default http URL is shown as host[:port] only; the setter expands it back.
          if (value.Scheme == "http" && value.AbsolutePath == "/" + DEFAULT_SERVICE_NAME + "/")
            return value.Authority;
          return value.ToString();
        }
        return null;
      }
      set
      {
        Uri uriValue;
        if (value != null)
        {
          try
          {
            uriValue = new Uri(value);
          }
          catch
          {
            uriValue = new Uri("http://" + value);
          }
          if (uriValue.AbsolutePath == "/")
          {
            uriValue = new Uri(uriValue, DEFAULT_SERVICE_NAME + "/");
          }
        }
        else
          uriValue = null;
        ServiceUri = uriValue;
      }
    }

    public Uri ServiceUri
    {
      get { return _serviceUri; }
      private set
      {
        // Normalizing first means equal URLs with and without a trailing slash do not trigger a
        // save.
        value = EnsureEndsWithSlash(value);
        if (_serviceUri != value)
        {
          _serviceUri = value;
          if (_saveURL != null)
            _saveURL(value == null ? null : value.ToString());
        }
      }
    }

    private static Uri EnsureEndsWithSlash(Uri value)
    {
      if (value != null && !value.ToString().EndsWith("/"))
      {
        value = new Uri(value.ToString() + "/");
      }
      return value;
    }
  }
}
