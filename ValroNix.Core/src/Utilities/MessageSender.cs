using Xamarin.Forms;

namespace ValroNix.Core.Utilities
{
    /// <summary>
    /// The one sender of the app's MessagingCenter messages; subscribers listen for messages from
    /// MessageSender.
    /// </summary>
    public class MessageSender
    {
        private static readonly MessageSender Instance = new MessageSender();

        public static MessageSender GetInstance()
        {
            return Instance;
        }

        public void Send(string message)
        {
            MessagingCenter.Send(this, message);
        }

        public void Send(string message, string args)
        {
            MessagingCenter.Send(this, message, args);
        }
    }
}
