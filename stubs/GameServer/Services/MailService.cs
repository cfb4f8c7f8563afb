// Stand-in for the game's server side (not the real server): cid "appCid_Mail", the player's mailbox.
// A mail is kept as {mail_id, mail_type, sender, send_time, title, content, closing (texts by
// language), goods[{id,owner,count,type}], status (the client's MailStatus), mail_auto_delete_time
// (seconds it stays after send_time; 0 or less: never expires)}.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class MailService : CmdService
	{
		/// <summary>MailStatus on the client: Init/UnOpen, Open, OpenAndRead (goods claimed or none).</summary>
		public const int StatusUnopened = 0;
		public const int StatusOpen = 1;
		public const int StatusOpenAndRead = 3;

		/// <summary>Error "EE": no such mail (or it expired).</summary>
		public const int ErrNoMail = 10;
		/// <summary>Error "EE": the goods were claimed already, or the mail has none.</summary>
		public const int ErrNothingToClaim = 11;
		/// <summary>Error "EE": a mail with goods left to claim cannot be deleted.</summary>
		public const int ErrGoodsLeft = 12;
		/// <summary>Error "EE": the player owns the item already (the client's "already owned" 14-17).</summary>
		public const int ErrOwned = 14;

		const int GetGoodsNumber = 5;

		public MailService(Server server) : base(server, "appCid_Mail", 7)
		{
			On("appCmd_MailGetUnreadCount", 1, MailGetUnreadCount);
			On("appCmd_MailGetList", 2, MailGetList);
			On("appCmd_MailGetContent", 3, MailGetContent);
			On("appCmd_MailOpen", 4, MailOpen);
			On("appCmd_MailGetGoods", GetGoodsNumber, MailGetGoods);
			On("appCmd_MailBatchOpen", 6, MailBatchOpen);
			On("appCmd_MailBatchGetGoods", 7, MailBatchGetGoods);
			On("appCmd_MailDelete", 8, MailDelete);
			On("appCmd_MailBatchDelete", 9, MailBatchDelete);
		}

		/// <summary>
		/// The welcome mail of a new account, from the settings, sent now.
		/// </summary>
		public static JObject WelcomeMail(ServerSettings settings)
		{
			JObject mail = (JObject)settings["welcome_mail"].DeepClone();
			mail["mail_id"] = "mail" + GameState.RandomHex(12);
			mail["send_time"] = GameState.UnixNow;
			mail["status"] = StatusUnopened;
			return mail;
		}

		private JObject MailGetUnreadCount(Account account, JObject data)
		{
			int unread = Mailbox(account).Count(m => (int)m["status"] == StatusUnopened);
			return Ok(new JObject { ["unread_count"] = unread });
		}

		/// <summary>{lang, max_count} -> the newest mails, with new_mail when one is unopened.</summary>
		private JObject MailGetList(Account account, JObject data)
		{
			string lang = (string)data["lang"];
			int max = (int?)data["max_count"] ?? 100;
			List<JObject> mails = Mailbox(account).OrderByDescending(m => (long)m["send_time"]).Take(max).ToList();
			return Ok(new JObject
			{
				["new_mail"] = mails.Any(m => (int)m["status"] == StatusUnopened),
				["mail_list"] = new JArray(mails.Select(m => new JObject
				{
					["mail_id"] = m["mail_id"],
					["send_time"] = m["send_time"],
					["title"] = WebPages.Text(m["title"], lang),
					["goods"] = ((JArray)m["goods"]).Count > 0,
					["status"] = m["status"],
					["mail_auto_delete_time"] = m["mail_auto_delete_time"],
				})),
			});
		}

		private JObject MailGetContent(Account account, JObject data)
		{
			JObject mail = Find(account, data);
			string lang = (string)data["lang"];
			return Ok(new JObject
			{
				["mail_id"] = mail["mail_id"],
				["mail_type"] = mail["mail_type"],
				["sender"] = WebPages.Text(mail["sender"], lang),
				["ark_id"] = account.ArkId,
				["send_time"] = mail["send_time"],
				["title"] = WebPages.Text(mail["title"], lang),
				["closing"] = WebPages.Text(mail["closing"], lang),
				["content"] = WebPages.Text(mail["content"], lang),
				["goods"] = mail["goods"].DeepClone(),
				["status"] = mail["status"],
				["mail_auto_delete_time"] = mail["mail_auto_delete_time"],
			});
		}

		private JObject MailOpen(Account account, JObject data)
		{
			Open(Find(account, data));
			return Ok();
		}

		private JObject MailBatchOpen(Account account, JObject data)
		{
			JArray ids = data["mail_id_list"] as JArray ?? new JArray();
			foreach (JObject mail in Mailbox(account).Where(m => ids.Any(id => (string)id == (string)m["mail_id"])))
				Open(mail);
			return Ok();
		}

		/// <summary>
		/// {mail_id} -> data: the goods handed out; the reply always carries error.code (the
		/// client reads it even on success).
		/// </summary>
		private JObject MailGetGoods(Account account, JObject data)
		{
			JObject mail = Find(account, data);
			int error = Claim(account, mail);
			if (error != 0)
				return Fail(ErrorCode(7, GetGoodsNumber, error));
			JObject reply = Ok(mail["goods"].DeepClone());
			reply["error"] = new JObject { ["code"] = "0" };
			return reply;
		}

		/// <summary>
		/// Claims every mail with goods left: data{mailId: [goods] | {code}}.
		/// </summary>
		private JObject MailBatchGetGoods(Account account, JObject data)
		{
			var result = new JObject();
			foreach (JObject mail in Mailbox(account).Where(m => ((JArray)m["goods"]).Count > 0 && (int)m["status"] != StatusOpenAndRead).ToList())
			{
				int error = Claim(account, mail);
				result[(string)mail["mail_id"]] = error == 0
					? mail["goods"].DeepClone()
					: new JObject { ["code"] = ErrorCode(7, GetGoodsNumber, error) };
			}
			return Ok(result);
		}

		private JObject MailDelete(Account account, JObject data)
		{
			JObject mail = Find(account, data);
			if (!Deletable(mail))
				throw new BusinessError(ErrGoodsLeft);
			account.Mails.Remove(mail);
			return Ok();
		}

		/// <summary>
		/// Deletes every read mail with nothing left to claim: data{mailId: true}.
		/// </summary>
		private JObject MailBatchDelete(Account account, JObject data)
		{
			var result = new JObject();
			foreach (JObject mail in Mailbox(account).Where(m => (int)m["status"] == StatusOpenAndRead).ToList())
			{
				account.Mails.Remove(mail);
				result[(string)mail["mail_id"]] = true;
			}
			return Ok(result);
		}

		/// <summary>
		/// The account's mails; expired ones are dropped first.
		/// </summary>
		private static List<JObject> Mailbox(Account account)
		{
			long now = GameState.UnixNow;
			account.Mails.RemoveAll(m => (long)m["mail_auto_delete_time"] > 0 && (long)m["send_time"] + (long)m["mail_auto_delete_time"] <= now);
			return account.Mails;
		}

		private static JObject Find(Account account, JObject data)
		{
			string id = (string)Need(data, "mail_id");
			JObject mail = Mailbox(account).FirstOrDefault(m => (string)m["mail_id"] == id);
			if (mail == null)
				throw new BusinessError(ErrNoMail);
			return mail;
		}

		/// <summary>
		/// An unopened mail becomes Open, or OpenAndRead when it has no goods to claim.
		/// </summary>
		private static void Open(JObject mail)
		{
			if ((int)mail["status"] == StatusUnopened)
				mail["status"] = ((JArray)mail["goods"]).Count > 0 ? StatusOpen : StatusOpenAndRead;
		}

		private static bool Deletable(JObject mail)
		{
			return ((JArray)mail["goods"]).Count == 0 || (int)mail["status"] == StatusOpenAndRead;
		}

		/// <summary>
		/// Gives the mail's goods to the account as the store gives its items (ItemStoreService.Give)
		/// and marks the mail OpenAndRead; the error "EE", or 0. Nothing is given when the player
		/// holds one of the items already and can have it only once.
		/// </summary>
		private int Claim(Account account, JObject mail)
		{
			JArray goods = (JArray)mail["goods"];
			if (goods.Count == 0 || (int)mail["status"] == StatusOpenAndRead)
				return ErrNothingToClaim;
			if (goods.Any(g => ItemStoreService.OwnsOnce(account, (int)g["type"], (string)g["id"], (string)g["owner"] ?? "")))
				return ErrOwned;
			foreach (JToken g in goods)
				ItemStoreService.Give(account, Settings, (int)g["type"], (string)g["id"], (string)g["owner"] ?? "", (long)g["count"]);
			mail["status"] = StatusOpenAndRead;
			return 0;
		}
	}
}
