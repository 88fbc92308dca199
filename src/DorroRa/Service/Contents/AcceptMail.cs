/*
 * Pairs a mail's sequence number with the mail accepted for it.
 */
using System;

namespace DorroRa.Service.Contents
{
	[Serializable]
	public struct AcceptMail
	{
		public long MailSeq;
		public Mail AcceptedMail;
	}
}
