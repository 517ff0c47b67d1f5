// Part of the stand-in of the company's server: Installer.aspx, the app's and the calculator's updates.
using System;
using System.Collections.Generic;
using System.IO;

namespace RenreLioServer
{
    /// <summary>
    /// Installer.aspx/{action}Version answers {"Major", "Minor", "Build", "Revision"} from the
    /// setting of that name; Installer.aspx/{action} sends the file named by the setting
    /// {action}File, from the data folder ("Android": the app update, "AndroidCalcDB":
    /// calculator.db).
    /// </summary>
    public class InstallerController
    {
        private const string VERSION_SUFFIX = "Version";

        private readonly ServerData _data;

        public InstallerController(ServerData data)
        {
            _data = data;
        }

        public ServerReply Handle(ServerRequest request)
        {
            using (var cn = _data.Connect())
            {
                if (request.Action.EndsWith(VERSION_SUFFIX, StringComparison.OrdinalIgnoreCase) && request.Action.Length > VERSION_SUFFIX.Length)
                {
                    var text = _data.Setting(cn, request.Action);
                    Version version;
                    if (text == null || !Version.TryParse(text, out version))
                        throw new ReplyException(404, "no version for " + request.Action);
                    var reply = new Dictionary<string, int>
                    {
                        { "Major", version.Major },
                        { "Minor", version.Minor },
                        { "Build", Math.Max(0, version.Build) },
                        { "Revision", Math.Max(0, version.Revision) }
                    };
                    return ServerReply.Json(reply, request.Action + " " + text);
                }

                var fileName = _data.Setting(cn, request.Action + "File");
                if (string.IsNullOrEmpty(fileName))
                    throw new ReplyException(404, "no installer for " + request.Action);
                var path = _data.FileInFolder(fileName);
                if (!File.Exists(path))
                    throw new ReplyException(404, "the data folder has no " + Path.GetFileName(path));
                return ServerReply.File(File.ReadAllBytes(path), Path.GetFileName(path), "application/octet-stream",
                    string.Format("{0} ({1} bytes)", Path.GetFileName(path), new FileInfo(path).Length));
            }
        }
    }
}
