/*
 * Shows a signed-in user's name and institute name together with two photos taken from a login
 * response. UpdateValues fills every field, and a photo with no address is collapsed instead of
 * being shown empty.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using TELVAREN.Web.Flow.ApiModels;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars
{
    /// <summary>
    /// Interaction logic for KUserProfileWindow.xaml
    /// </summary>
    public partial class KUserProfileWindow : Window
    {
        public KUserProfileWindow()
        {
            InitializeComponent();
        }

        public void UpdateValues(WelvitorLoginRespModel loginRespModel)
        {
            // Null name parts concatenate as empty strings, so a missing last name leaves the
            // first name followed by a trailing space.
            UserNameText.Text = loginRespModel.first_name + " " + loginRespModel.last_name;
            InstituteNameText.Text = loginRespModel.instituteName;
            SetPhoto(UserPhoto, loginRespModel.user_photo);
            SetPhoto(InstitutePhoto, loginRespModel.institute_photo);
        }

        private void SetPhoto(Image image, string url)
        {
            if (!string.IsNullOrEmpty(url))
            {
                // The address may be relative or absolute, but a string that is not a valid URI
                // makes the Uri constructor throw here.
                image.Source = new BitmapImage(new Uri(url, UriKind.RelativeOrAbsolute));
                image.Visibility = Visibility.Visible;
            }
            else
            {
                image.Visibility = Visibility.Collapsed;
            }
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
