/*
 * Holds one seat's state for binding: whether it is occupied, the occupant's name and member ID,
 * and the seat number. Each setter reports its change by property name through the base class, and
 * marking a seat empty also blanks the name.
 */
using _3DMeetingBar.UI.Common;

namespace _3DMeetingBar.UI.UserControls.ViewModels.MeetingBar
{
    class SeatUcVm : ViewModelBase
    {
        private bool isHave;
        private string name;
        private string seatNum;
        private string memberID;

        public SeatUcVm()
        {

        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
                OnPropertyChanged("Name");
            }
        }

        public bool IsHave
        {
            get
            {
                return isHave;
            }
            set
            {
                isHave = value;
                // Going empty clears Name through its property, so a Name change is reported
                // before the IsHave one; setting true leaves Name unchanged.
                if(!isHave) Name = "";
                OnPropertyChanged("IsHave");
            }
        }
        public string SeatNum
        {
            get
            {
                return seatNum;
            }
            set
            {
                seatNum = value;
                OnPropertyChanged("SeatNum");
            }
        }

        public string MemberID
        {
            get
            {
                return memberID;
            }
            set
            {
                memberID = value;
                OnPropertyChanged("MemberID");
            }
        }

    }
}
