/*
 * Window that shuffles a student collection and deals the students round-robin into up to six
 * bound group collections, then lets the user open each group in an enlarged panel. On load it
 * shows a loading overlay and runs the shuffle and dealing on a worker thread. Each add is
 * marshalled back to the UI thread through the dispatcher. The window is its own DataContext, so
 * its bindings read the six GroupCollection properties. The Team and TeamBack handlers only switch
 * visibility between the main grid and six extended panels.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using TELVAREN.QUATELOR.ScratchPad.ViewModels;
using log4net;
using System.Threading.Tasks;
using System.Threading;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars
{
    /// <summary>
    /// Interaction logic for KGroupWindow.xaml
    /// </summary>
    public partial class KGroupWindow : Window
    {
        protected static readonly log4net.ILog log =
            log4net.LogManager.GetLogger(typeof(KGroupWindow));
        public ObservableCollection<Student> StudentCollection { get; set; }
        /// <summary>
        /// These six fixed group collections are addressed by number, 1 to 6, in PopulateGroups.
        /// </summary>
        public ObservableCollection<Student> GroupCollection1 { get; set; }
        public ObservableCollection<Student> GroupCollection2 { get; set; }
        public ObservableCollection<Student> GroupCollection3 { get; set; }
        public ObservableCollection<Student> GroupCollection4 { get; set; }
        public ObservableCollection<Student> GroupCollection5 { get; set; }
        public ObservableCollection<Student> GroupCollection6 { get; set; }
        public int NoOfGroups { get; set; }

        public KGroupWindow(int noOfGroups,ObservableCollection<Student> students)
        {
            
            InitializeComponent();
            StudentCollection = students;
            NoOfGroups = noOfGroups;
            GroupCollection1 = new ObservableCollection<Student>();
            GroupCollection2 = new ObservableCollection<Student>();
            GroupCollection3 = new ObservableCollection<Student>();
            GroupCollection4 = new ObservableCollection<Student>();
            GroupCollection5 = new ObservableCollection<Student>();
            GroupCollection6 = new ObservableCollection<Student>();
           
            this.Loaded += KGroupWindow_Loaded;
            this.DataContext = this;
           
        }

        /// <summary>
        /// Being async, the handler frees the UI thread while the worker runs. After the await,
        /// execution resumes on the UI thread, which is why the overlay can be hidden directly.
        /// </summary>
        private async void KGroupWindow_Loaded(object sender, RoutedEventArgs e)
        {
            //Make Loading Grid Visible until work gets finished
            this.loadingGrid.Visibility = Visibility.Visible;
            await Task.Run(() =>
            {
                Thread.Sleep(500);
                PrepareTeams();
            });

            this.loadingGrid.Visibility = Visibility.Hidden;

        }

        /// <summary>
        /// Shuffles StudentCollection in place, so the caller's collection is reordered too, then
        /// deals the students in order while group_num runs from 0 to NoOfGroups-1 and wraps. With
        /// 7 students and 3 groups, group 1 gets shuffled positions 0, 3 and 6, group 2 gets 1 and
        /// 4, and group 3 gets 2 and 5. This runs on the worker thread started by
        /// KGroupWindow_Loaded.
        /// </summary>
        private void PrepareTeams()
        {
            //Randomly Shuffle the STudents
            Randomizer.Randomize<Student>(StudentCollection);

            //Create Groups
            int group_num=0;
            for (int i = 0; i < StudentCollection.Count;i++ )
            {
                // Prints the zero-based group index, which is one less than the group number
                // passed below.
                Console.WriteLine("Group No:{0}  Names:{1}",group_num,StudentCollection[i].StudentFirstName);

                // Dispatcher.Invoke blocks until the UI thread has run the lambda, so the captured
                // i and group_num still hold this iteration's values when it runs. The group
                // collections are changed on the UI thread, where their bound views live.
                this.Dispatcher.Invoke(() =>
                {                    
                    PopulateGroups(group_num+1, StudentCollection[i]);
                });

                group_num++;
                // NoOfGroups must be at least 1, because a count of 0 makes the modulo throw
                // DivideByZeroException.
                group_num = group_num % NoOfGroups;
                             
            }
        }

        /// <summary>
        /// Maps a one-based group number to its collection. Any number outside 1 to 6 falls to the
        /// default case, and that student is left out of every group.
        /// </summary>
        private void PopulateGroups(int groupNo,Student student)
        {
            switch (groupNo)
            {
                case 1:
                    GroupCollection1.Add(student);
                    break;
               
                case 2:
                    GroupCollection2.Add(student);
                    break;

                case 3:
                    GroupCollection3.Add(student);
                    break;

                case 4:
                    GroupCollection4.Add(student);
                    break;

                case 5:
                    GroupCollection5.Add(student);
                    break;

                case 6:
                    GroupCollection6.Add(student);
                    break;

                default:
                    break;
            }
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #region Handling Extended Groups view

        /// <summary>
        /// Each Team button hides the main grid and shows one extended panel; the matching TeamBack
        /// handler below restores the main grid.
        /// </summary>
        private void TeamABtn_Click(object sender, RoutedEventArgs e)
        {
            //Show Extended Group A and Hide Main Window
            this.MainContentsGrid.Visibility = Visibility.Hidden;
            this.ExtendedGroupA.Visibility = Visibility.Visible;
        }

        private void TeamBBtn_Click(object sender, RoutedEventArgs e)
        {
            this.MainContentsGrid.Visibility = Visibility.Hidden;
            this.ExtendedGroupB.Visibility = Visibility.Visible;
        }

        private void TeamCBtn_Click(object sender, RoutedEventArgs e)
        {
            this.MainContentsGrid.Visibility = Visibility.Hidden;
            this.ExtendedGroupC.Visibility = Visibility.Visible;
        }

        private void TeamDBtn_Click(object sender, RoutedEventArgs e)
        {
            this.MainContentsGrid.Visibility = Visibility.Hidden;
            this.ExtendedGroupD.Visibility = Visibility.Visible;
        }

        private void TeamEBtn_Click(object sender, RoutedEventArgs e)
        {
            this.MainContentsGrid.Visibility = Visibility.Hidden;
            this.ExtendedGroupE.Visibility = Visibility.Visible;
        }

        private void TeamFBtn_Click(object sender, RoutedEventArgs e)
        {
            this.MainContentsGrid.Visibility = Visibility.Hidden;
            this.ExtendedGroupF.Visibility = Visibility.Visible;
        }

        private void TeamABackBtn_Click(object sender, RoutedEventArgs e)
        {
            //hide Extended Group A and Show Main Window
            this.ExtendedGroupA.Visibility = Visibility.Hidden;
            this.MainContentsGrid.Visibility = Visibility.Visible;
        }

        private void TeamBBackBtn_Click(object sender, RoutedEventArgs e)
        {
            //hide Extended Group B and Show Main Window
            this.ExtendedGroupB.Visibility = Visibility.Hidden;
            this.MainContentsGrid.Visibility = Visibility.Visible;
        }

        private void TeamCBackBtn_Click(object sender, RoutedEventArgs e)
        {
            //hide Extended Group C and Show Main Window
            this.ExtendedGroupC.Visibility = Visibility.Hidden;
            this.MainContentsGrid.Visibility = Visibility.Visible;
        }

        private void TeamDBackBtn_Click(object sender, RoutedEventArgs e)
        {
            //hide Extended Group D and Show Main Window
            this.ExtendedGroupD.Visibility = Visibility.Hidden;
            this.MainContentsGrid.Visibility = Visibility.Visible;
        }

        private void TeamEBackBtn_Click(object sender, RoutedEventArgs e)
        {
            //hide Extended Group E and Show Main Window
            this.ExtendedGroupE.Visibility = Visibility.Hidden;
            this.MainContentsGrid.Visibility = Visibility.Visible;
        }

        private void TeamFBackBtn_Click(object sender, RoutedEventArgs e)
        {
            //hide Extended Group F and Show Main Window
            this.ExtendedGroupF.Visibility = Visibility.Hidden;
            this.MainContentsGrid.Visibility = Visibility.Visible;
        }



        #endregion

        /// <summary>
        /// Randomization generator
        /// </summary>
        public class Randomizer
        {

            /// <summary>
            /// Swap shuffle: for each position i up to the second-to-last, it picks an index in [i,
            /// Count) and swaps the two items, so an item can stay put or move later. For 3 items,
            /// i=0 swaps with index 0, 1 or 2, then i=1 swaps with 1 or 2. Collections of zero or
            /// one item are left unchanged.
            /// </summary>
            public static void Randomize<T>(ObservableCollection<T> items)
            {
                Random rand = new Random();

                for (int i = 0; i < items.Count - 1; i++)
                {
                    int randomIndex = rand.Next(i, items.Count);

                    T temp = items[i];
                    // Writing through the indexer replaces elements in place, so the collection
                    // raises change notifications on whichever thread calls this method.
                    items[i] = items[randomIndex];
                    items[randomIndex] = temp;
                }
            }

        }
    }
}
