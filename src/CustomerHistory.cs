/*
 * Holds one past contact record as plain get/set properties over private fields, and builds a
 * short three-line text summary from three of them. No setter checks its value, so any string,
 * including null or empty, is stored as given.
 */
namespace CustomDesktop
{
    public class CustomerHistory
    {
        private long guidValue;
        private string timestringValue;
        private string transcriptValue;
        private string sourceValue;
        private string contactTypeValue;

        public long guid
        {
            get
            {
                return guidValue;
            }

            set
            {
                guidValue = value;
            }
        }

        public string timestring
        {
            get
            {
                return timestringValue;
            }

            set
            {
                timestringValue = value;
            }
        }

        public string transcript
        {
            get
            {
                return transcriptValue;
            }

            set
            {
                transcriptValue = value;
            }
        }

        public string source
        {
            get
            {
                return sourceValue;
            }

            set
            {
                sourceValue = value;
            }
        }

        public string contactType
        {
            get
            {
                return contactTypeValue;
            }

            set
            {
                contactTypeValue = value;
            }
        }

        public string ToDisplay
        {
            get
            {
                // Joins date, source and contact type with "\n", leaving out guid and transcript.
                // A null property adds empty text: timestring "t", a null source and contactType
                // "call" give "Date: t\nSource: \nType: call".
                return "Date: " + this.timestring + "\nSource: " + this.source + "\nType: " + this.contactType;
            }
        }

    }
}
