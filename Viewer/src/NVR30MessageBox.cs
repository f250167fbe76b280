using System.Windows;


namespace Viewer
{
    /// <summary>
    /// Public class that brings up a message box providing an OK/Yes to proceed.
    /// </summary>
    public static class NVR30MessageBox
    {
        /// <summary>
        /// This is read once when the class is first used, which needs Application.Current and the
        /// MsgProductName resource; without them the type initializer throws.
        /// </summary>
        static string m_titleBarCaption = GetProductName();

        private static string GetProductName()
        {
            return Application.Current.FindResource("MsgProductName").ToString();
        }
        /// <summary>
        /// Method for displaying a message box.
        /// </summary>
        /// <param name="owner">The owner that this message box will originate form</param>
        /// <param name="message">A message string</param>
        /// <returns>The response from the user</returns>
        public static MessageBoxResult Show(Window owner, string message, MessageBoxButton button, MessageBoxImage image)
        {
            CustomMsgBox msgBox = new CustomMsgBox(image, m_titleBarCaption, message, button);
            msgBox.Owner = owner;
            // owner must not be null, since its Icon is read here and a null owner throws.
            msgBox.Icon = owner.Icon;
            msgBox.ShowDialog();
         
            return msgBox.Result;
        }
        public static MessageBoxResult ShowResourceString(string resourceKey, MessageBoxButton button, MessageBoxImage image)
        {
            string message = (string)Application.Current.FindResource(resourceKey);                        
            // Unlike the overload that takes an owner, this one shows the standard MessageBox with
            // no owner window.
            return MessageBox.Show(message, m_titleBarCaption, button, image);     
        }
        public static MessageBoxResult ShowResourceString(Window owner, string resourceKey, MessageBoxButton button, MessageBoxImage image)
        {
            string message = (string)Application.Current.FindResource(resourceKey);             
            CustomMsgBox msgBox = new CustomMsgBox(image, m_titleBarCaption, message, button);
            msgBox.Owner = owner;
            msgBox.Icon = owner.Icon;
            msgBox.ShowDialog();
         
            return msgBox.Result;
        }
    }	
}
