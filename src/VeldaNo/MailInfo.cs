/*
 * Serializable full mail record with sender, receiver, text parts, attached goods and status.
 */
using System.Collections.Generic;
using System;

namespace VeldaNo
{
	[Serializable]
	public class MailInfo
	{
		public string ID;
		public MailType Type;
		public string Sender;
		public string Receiver;
		public long SendTime;
		public string Title;
		public string Content;
		public string Closing;
		/// <summary>
		/// Starts as an empty list, so a mail with no attachments holds zero items rather than
		/// null.
		/// </summary>
		public List<ItemInfo> Goods = new List<ItemInfo>();
		public MailStatus Status;
		public int ValidDuration;
	}
}
