using Nortel.CCT;
using System;
using System.Collections.Generic;

namespace CustomDesktop
{
    /// <summary>
    /// The desktop's copy of a telephony contact: its ID, its intrinsics and, for a consult, the
    /// contact it was made on.
    /// </summary>
    public class Contact
    {
        private const string CONSULT_PARENT_INTRINSIC = "ConsultContactParentId";

        /// <summary>
        /// Copies the contact's intrinsics; a consult takes its ParentID from the
        /// ConsultContactParentId intrinsic, which must parse as Int64.
        /// </summary>
        public Contact(IContact contact)
        {
            ID = Convert.ToInt64(contact.ID);
            Intrinsics = new Dictionary<string, string>(contact.Intrinsics);
            if (IsConsultContact())
            {
                ParentID = Int64.Parse(Intrinsics[CONSULT_PARENT_INTRINSIC]);
            }
        }

        public long ID { get; }

        /// <summary>
        /// Zero unless this is a consult.
        /// </summary>
        public long ParentID { get; }

        /// <summary>
        /// The same dictionary is handed out each time, so intrinsics added later show wherever it
        /// is held.
        /// </summary>
        public Dictionary<string, string> Intrinsics { get; }

        public bool IsConsultContact()
        {
            return Intrinsics.ContainsKey(CONSULT_PARENT_INTRINSIC);
        }

        /// <summary>
        /// Adds the join-room custom fields; a key already present takes the new value.
        /// </summary>
        public void AddCustomIntrinsics(Dictionary<string, string> customIntrinsics)
        {
            foreach (KeyValuePair<string, string> intrinsic in customIntrinsics)
            {
                Intrinsics[intrinsic.Key] = intrinsic.Value;
            }
        }

        public override string ToString()
        {
            return ID.ToString();
        }
    }
}
