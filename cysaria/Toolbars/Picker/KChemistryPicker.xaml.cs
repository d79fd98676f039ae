/*
 * Raises PeriodicTablePicked when the mouse is released over the periodic table panel, after
 * passing a label to the tracking call. Pressing the mouse only calls the sound helper.
 */
using TELVAREN.QUATELOR.ScratchPad.Helpers;
using TELVAREN.WPF.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars.Picker
{
    /// <summary>
    /// Interaction logic for KChemistryPicker.xaml
    /// </summary>
    public partial class KChemistryPicker : AnimationPicker
    {
        public event EventHandler PeriodicTablePicked;

        public KChemistryPicker()
        {
            InitializeComponent();
        }

        private void PeriodicTableStack_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            MixPanelTracking.Track("Periodic Table Selected");
            if (PeriodicTablePicked != null)
            {
                // The event is raised with null args, so subscribers must not read them.
                PeriodicTablePicked(this, null);
            }
        }

        private void PeriodicTableStack_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            PlaySoundHelper.PlaySound();
        }
    }
}
