// Stand-in for the game's server side (not the real server): cid "appCid_Mail", the player's mailbox.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class MailService : CmdService
	{
		/// <summary>MailStatus.Init on the client: not opened yet.</summary>
		public const int StatusUnopened = 0;

		public MailService(Server server) : base(server, "appCid_Mail", 7)
		{
			On("appCmd_MailGetUnreadCount", 1, MailGetUnreadCount);
		}

		private JObject MailGetUnreadCount(Account account, JObject data)
		{
			int unread = account.Mails.Count(m => (int)m["status"] == StatusUnopened);
			return Ok(new JObject { ["unread_count"] = unread });
		}
	}
}
