/*
 * Keeps at most one offered contact and shows its ID and subtype. When a button is clicked, it
 * passes that contact to whoever subscribed to the accept or reject event.
 */
using System.Windows;
using System.Windows.Controls;

namespace CustomDesktop
{
    /// <summary>
    /// Interaction logic for UcContactAlert.xaml: shows the offered contact until it is accepted,
    /// rejected or dropped.
    /// </summary>
    public partial class UcContactAlert : UserControl
    {
        public delegate void ContactAlertAction(Contact contact);
        public event ContactAlertAction ContactAcceptEvent;
        public event ContactAlertAction ContactRejectEvent;

        private Contact contact = null;

        public UcContactAlert()
        {
            InitializeComponent();
        }

        public void AlertContact(Contact contact)
        {
            this.contact = contact;
            string subtype;
            // A contact without a CONTACTSUBTYPE intrinsic leaves subtype null, so the type label
            // is blank.
            contact.Intrinsics.TryGetValue("CONTACTSUBTYPE", out subtype);
            lblContactID.Content = contact.ID;
            lblContactType.Content = subtype;
        }

        public void DropContact(long contactID)
        {
            // A drop for any other contact ID is ignored, so the alert for the current contact
            // stays.
            if (contact != null && contact.ID == contactID)
            {
                contact = null;
                Visibility = Visibility.Hidden;
            }
        }

        private void BtnAcceptClick(object sender, RoutedEventArgs e)
        {
            // Clicking does not clear contact, so it stays set until DropContact matches its ID or
            // AlertContact replaces it.
            if (contact != null && ContactAcceptEvent != null)
                ContactAcceptEvent(contact);
        }

        private void BtnRejectClick(object sender, RoutedEventArgs e)
        {
            if (contact != null && ContactRejectEvent != null)
                ContactRejectEvent(contact);
        }
    }
}
