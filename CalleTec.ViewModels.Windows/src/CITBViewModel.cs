using System;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight;

namespace CalleTec.ViewModels.Windows
{
    /// <summary>
    /// CITBViewModel class: the card holder and the course results of the CITB (CTB integration) tab
    /// </summary>
    public class CITBViewModel : ViewModelBase
    {
        /// <summary>
        /// CITBViewModel
        /// </summary>
        public CITBViewModel()
        {

        }

        private string cardNumber;

        /// <summary>
        /// Gets or [sets] the card number (registration number)
        /// </summary>
        public string CardNumber
        {
            get => cardNumber;

            set
            {
                cardNumber = value;
                RaisePropertyChanged();
            }
        }

        private string schemeID;

        /// <summary>
        /// Gets or [sets] the scheme id of the card
        /// </summary>
        public string SchemeID
        {
            get => schemeID;

            set
            {
                schemeID = value;
                RaisePropertyChanged();
            }
        }

        private string surname;

        /// <summary>
        /// Gets or [sets] the surname of the card holder
        /// </summary>
        public string Surname
        {
            get => surname;

            set
            {
                surname = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Gets the courses of the card holder (filled by LoadCourseList)
        /// </summary>
        public ObservableCollection<CITBCourse> CourseList { get; } = new ObservableCollection<CITBCourse>();

        /// <summary>
        /// Empties the course list
        /// </summary>
        public void ClearCourseList()
        {
            CourseList.Clear();
        }

        /// <summary>
        /// Replaces the course list with the courses of the course results text (the decoded data of
        /// the CTB integration): a header line, then one line per course with its name, result and
        /// date separated by '|'
        /// </summary>
        /// <param name="courseResults">Course results text</param>
        public void LoadCourseList(string courseResults)
        {
            CourseList.Clear();
            var lines = courseResults.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var line in lines.Skip(1))
            {
                var fields = line.Split('|');
                CourseList.Add(new CITBCourse()
                {
                    CourseName = fields[0],
                    Results = fields[1],
                    Date = fields[2]
                });
            }
        }
    }

    /// <summary>
    /// CITBCourse class: one course of the CITB course results
    /// </summary>
    public class CITBCourse
    {
        /// <summary>
        /// Gets or [sets] the course name
        /// </summary>
        public string CourseName { get; set; }

        /// <summary>
        /// Gets or [sets] the results of the course
        /// </summary>
        public string Results { get; set; }

        /// <summary>
        /// Gets or [sets] the date of the result, as the text gives it
        /// </summary>
        public string Date { get; set; }
    }
}
