/*
 * One row of the MS event table: an event id and group, the message text, and one flag for each of
 * two sections.
 */
using Fiber.ControllerRaw;

namespace Fiber.Model
{
    public class MSDataGrid : INPC
    {
        /// <summary>
        /// EventId and EventGroup raise no PropertyChanged, unlike Mes and the section flags, so a
        /// view bound to them is not told of later changes.
        /// </summary>
        public int EventId
        {
            get { return eventId; }
            set { eventId = value; }
        }
        private int eventId;
        public string Mes
        {
            get { return mes; }
            set { mes = value; OnPropertyChanged("Mes"); }
        }
        private string mes;
        public bool FirstSection
        {
            get { return firstSection; }
            set { firstSection = value; OnPropertyChanged("FirstSection"); }
        }
        private bool firstSection;
        public bool SecondSection
        {
            get { return secondSection; }
            set { secondSection = value; OnPropertyChanged("SecondSection"); }
        }
        private bool secondSection;
        public int EventGroup
        {
            get { return eventGroup; }
            set { eventGroup = value; }
        }
        private int eventGroup;
    }
}
