/*
 * Lists the students of the current class and records attendance. GetStudentsCollection fills
 * StudentCollection from the server. Turning IsTakingAttendance on stamps the header with the date
 * and counts everyone. Each StudentChange command recounts and rebuilds the present and absent id
 * lists. ConfirmAttendance posts those lists, and on a successful reply CancelAttendance leaves
 * attendance mode and marks every student present again. The posted lists reflect the last
 * recount, so the recount must follow every toggle.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using TELVAREN.Web.Flow;
using TELVAREN.Web.Flow.ViewModels;
using TELVAREN.Web.Flow.ApiModels;
using TELVAREN.Web.Flow.ApiUtils;
using TELVAREN.WPF.Controls.Composition;
using TELVAREN.Utils.IO;
using TELVAREN.QUATELOR.ScratchPad.Language;
using static TELVAREN.QUATELOR.ScratchPad.Language.LangSource;
using log4net;

namespace TELVAREN.QUATELOR.ScratchPad.ViewModels
{
    public class StudentViewModel : ViewModelBase
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(StudentViewModel));

        #region Data Members
        private string attedanceInfo;
        private string noOfStudentPresent;
        private string noOfStudentAbsent;
        private bool isTakingAttendance;
        private Student currentStudent;
        private KClassItem welvitorClassItem;
        private ObservableCollection<Student> studentCollection;
        private bool noContents;
        #endregion

        #region Constructors
        public StudentViewModel()
        {
            StudentCollection = new ObservableCollection<Student>();
            AttedanceInfo = "My Students";
            // Assigned through the field, so no change notification is raised for the initial
            // value.
            noContents = false;
        }
        #endregion
        #region Public Properties and Commands
        public event EventHandler<LoadingModel> ShowOrHideLoadingEvent;
        public ICommand StudentChange
        {
            get { return new RelayCommand(SudentCollectionChanged); }
        }

        public ICommand CancelAttendance
        {
            get { return new RelayCommand(CancelSudentAttendance); }
        }

        public ICommand ConfirmAttendance
        {
            get { return new RelayCommand(ConfirmSudentAttendance); }
        }

        private void SudentCollectionChanged(object sender)
        {
            TakeAttendance();
        }

        /// <summary>
        /// Sends the ids gathered by the last TakeAttendance, using the first class and institution
        /// ids from the shared arrays. Only a success status with a typed reply ends attendance
        /// mode; a failed request is logged and leaves the current marks in place. When offline, a
        /// message is shown and the method returns before the loading indicator is raised.
        /// </summary>
        private async void ConfirmSudentAttendance(object sender)
        {
            if (!NetworkHelper.GetIsInternetAccessAvailable())
            {
                MessageBox.Show(LangSource.Get("NoInternet"), LangSource.Get("NoInternetCaption"), MessageBoxButton.OK);
                return;
            }

            ShowOrHideLoadingEvent(this, new LoadingModel() { IsLoading = true });

            WelvitorAttendanceRequest req = new WelvitorAttendanceRequest();

            req.classId = WelvitorAcademyViewModel.ClassID[0];
            req.instituteId = WelvitorAcademyViewModel.InstitutionWelvitorID[0];
            req.absent = AbsentStudents;
            req.present = PresentStudents;
            ExtendedAPIResponse ExtendedApiResponse = await WelvitorLoginViewModel.postStudentAttendance(WelvitorAcademyViewModel.AccessToken, req);
            if (ExtendedApiResponse.IsSuccessStatusCode)
            {
                WelvitorAttendanceResponse resp = ExtendedApiResponse.Content as WelvitorAttendanceResponse;
                if (resp != null)
                {
                    Console.WriteLine(resp.data?.message);
                    CancelSudentAttendance(null);
                }
            }
            else
            {
                log.Debug("PostStudentAttendance: {0}" + ExtendedApiResponse.Error);           
            }

            ShowOrHideLoadingEvent(this, new LoadingModel() { IsLoading = false });
        }

        /// <summary>
        /// The parameter is unused, which is why ConfirmSudentAttendance passes null. Resetting
        /// IsPresent to true means the next session starts with everyone marked present.
        /// </summary>
        private void CancelSudentAttendance(object sender)
        {
            // This has no effect on the mode when the collection is empty, because the setter then
            // ignores the value.
            IsTakingAttendance = false;

            foreach (var s in StudentCollection)
            {
                s.IsPresent = true;
            }
        }
        #endregion
        /// <summary>
        /// These hold WelvitorId values and are rebuilt from scratch on every recount.
        /// </summary>
        private List<string> AbsentStudents = new List<string>();
        private List<string> PresentStudents = new List<string>();
        /// <summary>
        /// Counts present students in one pass and derives the absent count from the collection
        /// size. For example, 5 students with 3 marked present give "3 Present" and "2 Absent".
        /// </summary>
        private void TakeAttendance()
        {
            int noPresent = 0;
            PresentStudents.Clear();
            AbsentStudents.Clear();
            foreach (Student stud in StudentCollection)
            {
                if (stud.IsPresent)
                {
                    noPresent++;
                    PresentStudents.Add(stud.WelvitorId);
                }
                else
                    AbsentStudents.Add(stud.WelvitorId);
            }
            NoOfStudentPresent = noPresent.ToString() + " Present";
            NoOfStudentAbsent = (StudentCollection.Count - noPresent).ToString() + " Absent";
        }

        #region Public Properties
        public bool NoContents
        {
            get { return noContents; }

            set
            {
                noContents = value;
                OnPropertyChanged("NoContents");
            }
        }

        public string AttedanceInfo
        {
            get { return attedanceInfo; }

            set
            {
                attedanceInfo = value;
                OnPropertyChanged("AttedanceInfo");
            }
        }

        public string NoOfStudentPresent
        {
            get { return noOfStudentPresent; }

            set
            {
                noOfStudentPresent = value;
                OnPropertyChanged("NoOfStudentPresent");
            }
        }

        public string NoOfStudentAbsent
        {
            get { return noOfStudentAbsent; }

            set
            {
                noOfStudentAbsent = value;
                OnPropertyChanged("NoOfStudentAbsent");
            }
        }

        public bool IsTakingAttendance
        {
            get { return isTakingAttendance; }

            set
            {
                // With no students, the value is ignored but PropertyChanged is still raised, so
                // bindings re-read the unchanged value.
                if (StudentCollection.Count > 0)
                {
                    isTakingAttendance = value;

                    if (isTakingAttendance)
                    {
                        // The header is a two-digit day, the abbreviated month name and a
                        // four-digit year, separated by spaces and followed by " :".
                        AttedanceInfo = DateTime.Now.ToString("dd") + " " + DateTime.Now.ToString("MMM") + " " + DateTime.Now.ToString("yyyy") + " :";
                        TakeAttendance();
                    }
                    else
                    {
                        AttedanceInfo = "My Students";
                    }
                }
                OnPropertyChanged("IsTakingAttendance");
            }
        }

        public Student CurrentStudent
        {
            get { return currentStudent; }

            set
            {
                currentStudent = value;
                OnPropertyChanged("CurrentStudent");
            }
        }

        public KClassItem WelvitorClassItem
        {
            get { return welvitorClassItem; }

            set
            {
                welvitorClassItem = value;
                OnPropertyChanged("WelvitorClassItem");
            }
        }

        public ObservableCollection<Student> StudentCollection
        {
            get { return studentCollection; }

            set
            {
                studentCollection = value;
                OnPropertyChanged("StudentCollection");
            }
        }
        #endregion

        #region Helping Methods

        /// <summary>
        /// The collection is cleared before the network check, so it stays empty when offline. On
        /// success, each returned record becomes a Student with its fields copied across. A profile
        /// image is loaded only when a profile URL is present, and RelativeOrAbsolute accepts both
        /// relative and absolute forms. On failure, noContents is set through its field, so no
        /// change notification is raised, and the error is logged.
        /// </summary>
        public async void GetStudentsCollection()
        {
            StudentCollection.Clear();

            if (!NetworkHelper.GetIsInternetAccessAvailable())
            {
                MessageBox.Show(LangSource.Get("NoInternet"), LangSource.Get("NoInternetCaption"), MessageBoxButton.OK);
                return;
            }

            ShowOrHideLoadingEvent(this, new LoadingModel() { IsLoading = true });
            ExtendedAPIResponse ExtendedApiResponse = await WelvitorLoginViewModel.getUserStudents(WelvitorAcademyViewModel.AccessToken, WelvitorAcademyViewModel.ClassID[0]);
            if (ExtendedApiResponse.IsSuccessStatusCode)
            {
                WelvitorStudentResponse res2 = ExtendedApiResponse.Content as WelvitorStudentResponse;

                foreach (WelvitorStudentRespModel k in res2.listofstudents)
                {
                    Student student = new Student();

                    student.StudentRole = k.role;
                    student.StudentId = k._id;
                    student.StudentFirstName = k.firstName;
                    student.StudentLastName = k.lastName;
                    student.WelvitorId = k.welvitorId;
                    student.ProfileUrl = k.profile_url;
                    if(student.ImageSource == null && !string.IsNullOrEmpty(student.ProfileUrl))
                    { student.ImageSource = new BitmapImage(new Uri(k.profile_url, UriKind.RelativeOrAbsolute));
                      student.IsImageAvailable = true;
                    }

                    StudentCollection.Add(student);
                }
            }
            else
            {
                noContents = true;
                log.Debug("GetUserStudents: {0}" + ExtendedApiResponse.Error);  
            }
            ShowOrHideLoadingEvent(this, new LoadingModel() { IsLoading = false });
        }
        #endregion
    }
}
