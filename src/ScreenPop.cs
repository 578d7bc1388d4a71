/*
 * Holds a name, a location string and a forceOpen flag as plain properties with no checks, and
 * uses the name alone as its display text.
 */
namespace CustomDesktop
{
    public class ScreenPop
    {

        private string nameValue;
        private string locationValue;
        private bool forceOpenValue;

        public string name
        {
            get
            {
                return nameValue;
            }

            set
            {
                nameValue = value;
            }
        }

        public string location
        {
            get
            {
                return locationValue;
            }

            set
            {
                locationValue = value;
            }
        }

        public bool forceOpen
        {
            get
            {
                return forceOpenValue;
            }

            set
            {
                forceOpenValue = value;
            }
        }

        public string ToDisplay
        {
            get
            {
                // Returns name unchanged, so it is null until name is set; location and forceOpen
                // do not affect the display text.
                return name;
            }
        }


    }
}
