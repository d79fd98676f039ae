/*
 * Dialog content that animates a student carousel for about two seconds and then picks one student
 * at random. A DispatcherTimer started in the constructor ticks every 100 ms on the UI thread and
 * rotates the carousel until its counter reaches the limit. It then stops and sets SelectedStudent
 * on RandomStudentSelectorVM, whose change notification updates the bound view.
 */
using log4net;
using TELVAREN.QUATELOR.ScratchPad.ViewModels;
using TELVAREN.WPF.Controls.Composition;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using TELVAREN.WPF.Controls.Dialogs;
using System.Windows.Threading;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars
{
    /// <summary>
    /// Interaction logic for KRandomStudentSelector.xaml
    /// </summary>
    public partial class KRandomStudentSelector : UserControl
    {
        EmptyDialog ParentDialogHolder;
        private static readonly log4net.ILog log =
        log4net.LogManager.GetLogger(typeof(KRandomStudentSelector));

        RandomStudentSelectorVM randomStudentSelector;
        /// <summary>
        /// currentTime counts ticks times 100 rather than measured time, and maxRotationTime bounds
        /// how long the carousel rotates.
        /// </summary>
        int currentTime = 0, maxRotationTime = 2000;
        static Random random;
        DispatcherTimer timer = new DispatcherTimer();

        public KRandomStudentSelector(IEmptyDialog parent,ObservableCollection<Student> students)
        {
            InitializeComponent();
            ParentDialogHolder = (EmptyDialog)parent;
            ParentDialogHolder.DialogWidth = 668;
            ParentDialogHolder.DialogHeight = 375;
            randomStudentSelector = new RandomStudentSelectorVM(students);
            DataContext = randomStudentSelector;

            //Start the timer for Rotating the Students
            //Timer will run for the maximum time of 2000 ms (i.e 2 seconds)
                        
            carouselStudentView.RotationSpeed = 300;
            timer.Interval = new TimeSpan(0, 0, 0, 0, 100);
            timer.Tick += timer_Tick;
            timer.Start();
        }

        void timer_Tick(object sender, EventArgs e)
        {
            // Ticks at 0, 100, up to 1900 each rotate the carousel, 20 in all; the 21st tick stops
            // the timer and makes the selection.
            if (currentTime < maxRotationTime)
            {
                carouselStudentView.RotateLeft();
                currentTime = currentTime + 100;
            }
            else
            {
                // The timer is stopped before the empty check, so a null or empty collection ends
                // with no selection and no further ticks.
                timer.Stop();

                //Selecting a Student Randomly.
                if (randomStudentSelector.StudentCollection == null || randomStudentSelector.StudentCollection.Count == 0)
                    return;
                random= new Random();
                // Next(Count) returns a value from 0 to Count-1, always a valid index; with 5
                // students the pick is one of indices 0 to 4.
                int randNumber= random.Next(randomStudentSelector.StudentCollection.Count);
                Console.WriteLine("Random number is :{0}", randNumber);
                randomStudentSelector.SelectedStudent=randomStudentSelector.StudentCollection[randNumber];
                               
            }
        }

        private void OkayBtn_Click(object sender, RoutedEventArgs e)
        {
            ParentDialogHolder.Close();
        }
                
    }
    /// <summary>
    /// View model bound as the dialog's DataContext. Both setters raise PropertyChanged, so the
    /// view refreshes whenever a value changes.
    /// </summary>
    public class RandomStudentSelectorVM :ViewModelBase
    {
        public ObservableCollection<Student> StudentCollection
        {
            get { return studentCollection; }
            set
            {
                studentCollection = value; OnPropertyChanged("StudentCollection");
            }
        }
        public Student SelectedStudent
        {
            get { return selectedStudent; }
            set
            {
                selectedStudent = value; OnPropertyChanged("SelectedStudent");
            }
        }
        ObservableCollection<Student> studentCollection;
        Student  selectedStudent;
          

        /// <summary>
        /// The property ends up holding the caller's collection instance, not a copy.
        /// </summary>
        public RandomStudentSelectorVM(ObservableCollection<Student> students)
        {
            StudentCollection = new ObservableCollection<Student>();
            StudentCollection = students;
        }
        

    }
}
