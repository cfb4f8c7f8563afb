/*
 * Short mail summary where Goods is only a flag for attachments, not the item list.
 */
namespace VeldaNo
{
	public class MailResumeInfo
	{
		public string ID;
		public long SendTime;
		public string Title;
		public bool Goods;
		public MailStatus Status;
		public int ValidDuration;
	}
}
