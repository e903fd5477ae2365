/*
 * A Result with id 0 and no resolve text, which exposes its description and title under
 * notification-specific names.
 */
namespace MxTrayPlugIn
{
	public class Notification : Result
	{
		public Notification(string titleText, string notificationText, Levels level)
			: base(0L, notificationText, (string)null, titleText, level) { }
		public string NotificationText
		{
			get { return DescriptionText; }
		}

		public string TitleText
		{
			get { return Title; }
		}
	}
}
