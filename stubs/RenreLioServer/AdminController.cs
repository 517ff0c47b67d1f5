// Part of the stand-in of the company's server: Admin.aspx, the back office's processing of pushed rows.
using System;

namespace RenreLioServer
{
    /// <summary>
    /// Admin.aspx/Process[/{AgentNumber}] processes the pushed rows and applications still waiting
    /// (those of one agent, or all), as the back office would; they wait only while the setting
    /// ProcessOnPush is '0'. Answers {"Rows", "Unmatched", "Applications"}.
    /// </summary>
    public class AdminController
    {
        private readonly ServerData _data;
        private readonly PushedRows _pushed;

        public AdminController(ServerData data)
        {
            _data = data;
            _pushed = new PushedRows(data);
        }

        public ServerReply Handle(ServerRequest request)
        {
            if (!string.Equals(request.Action, "Process", StringComparison.OrdinalIgnoreCase))
                throw new ReplyException(404, "no such action: Admin.aspx/" + request.Action);
            using (var cn = _data.Connect())
            using (var transaction = cn.BeginTransaction())
            {
                var agent = string.IsNullOrEmpty(request.Extra) ? null : request.Extra;
                var result = _pushed.ProcessPending(cn, agent);
                transaction.Commit();
                return ServerReply.Json(result, string.Format("{0}: {1}", agent ?? "all agents", result));
            }
        }
    }
}
