/*
 * A slide-in editing panel that lets the user delete or rename one LMSFile, or add a subfolder to
 * it. Open assigns the file, which loads its name into RenameBox and enables or dims the panels
 * according to the file's permissions, then slides and fades the panel in. The confirm button, or
 * the Return key, applies either the delete or the rename and subfolder creation. It shows a
 * message box for a failed operation, closes the panel and raises the matching events. Close
 * slides the panel out, clears the new-folder box and unchecks delete, so the next Open starts
 * from reset panels.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using TELVAREN.LMS.Logic;

namespace TELVAREN.LMS.Controls {

    using log4net;

    public partial class FolderEditPanel : UserControl
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(FolderEditPanel));

        /// <summary>
        /// These targets are handed to AnimationHelper.SlideTo when the panel opens or closes with
        /// sliding turned on.
        /// </summary>
        public Thickness OpenPosition { get; set; }
        public Thickness ClosedPosition { get; set; }
        /// <summary>
        /// Optional label whose text follows the file's name after a rename; a null value skips
        /// that update.
        /// </summary>
        public TextBlock Title { get; set; }
        /// <summary>
        /// After a delete, this element is removed from its parent, but only if that parent is a
        /// Panel.
        /// </summary>
        public FrameworkElement ManagedElement { get; set; }

        /// <summary>
        /// Closed, Edited and KeyboardRequested pass the panel as sender; Deleted and Renamed pass
        /// the file, and SubFolderCreated passes the new folder. All of them pass null event args.
        /// </summary>
        public event EventHandler Closed;
        public event EventHandler Edited;
        public event EventHandler Deleted;
        public event EventHandler Renamed;
        public event EventHandler SubFolderCreated;
        public event EventHandler KeyboardRequested;

        private LMSFile _File;
        public bool IsClosed;

        public LMSFile File {
            get {
                return _File;
            }
            // Setting the file also enables or dims DeletePanel according to IsDeleteEnabled.
            // RenamePanel is only dimmed here; it is enabled again through HandleDeleteButton when
            // the panel closes.
            set {
                RenameBox.Text = value.Name;
                _File = value;

                if(!File.IsDeleteEnabled) {
                    Disable(DeletePanel);
                }
                else {
                    Enable(DeletePanel);
                }

                if(!File.IsRenameEnabled) {
                    Disable(RenamePanel);
                }
            }
        }

        public FolderEditPanel() {
            // Starts true, so Close before any Open does nothing.
            IsClosed = true;
            InitializeComponent();
            // Caches the rendered panel as a bitmap, which WPF reuses while the slide and fade
            // animations change its position and opacity.
            CacheMode = new System.Windows.Media.BitmapCache();

            this.DeleteCheck.Clicked += (b, e) => {
                HandleDeleteButton();
            };

            this.ConfirmBtn.Clicked += (b, e) => {
					// Confirm does nothing until a file has been opened.
					if(_File!=null) {
						bool edited = false;

						try
						{
							// A checked delete takes priority: rename and subfolder creation are
							// skipped.
							if(DeleteCheck.IsSelected) {
								File.Delete();
								// Set only after Delete returns, so a Delete that throws leaves
								// edited false and Edited is not raised.
								edited = true;

								// fire event
								if(Deleted!=null) {
									Deleted(_File, null);
								} 

								// remove from thumb panel if possible
								if(this.ManagedElement.Parent!=null && this.ManagedElement.Parent is Panel) {
									(this.ManagedElement.Parent as Panel).Children.Remove(this.ManagedElement);
								}
							}
							else {
								// Renames only when the text differs. For example, keeping the
								// name and typing only a subfolder name creates just the
								// subfolder.
								if(_File.Name!=RenameBox.Text) {
									File.Rename(RenameBox.Text);

									edited = true;

									// fire event
									if(Renamed!=null) {
										Renamed(_File, null);
									}

									if(Title!=null) {
										Title.Text = File.Name;
									}	
								}

								if(NewFolderNameBox.Text.Length>0 && File is LMSFolder) {
									LMSFolder newFolder = (File as LMSFolder).CreateSubFolder(NewFolderNameBox.Text);

									edited = true;

									NewFolderNameBox.Text = "";

									// fire event
									if(SubFolderCreated!=null) {
										SubFolderCreated(newFolder, null);
									}
								}		
							}
						} 
						catch(System.NotSupportedException)
						{
                            MessageBox.Show("Could not perform this action. Folder or filename is invalid", "Problem with file operation", MessageBoxButton.OK, MessageBoxImage.Hand);
						}
						catch (System.ApplicationException ex)
						{
							MessageBox.Show("Could not perform this action. " + ex.Message, "Problem with file operation", MessageBoxButton.OK, MessageBoxImage.Hand);
						}
						catch (System.UnauthorizedAccessException) 
						{
							MessageBox.Show("Could not perform this action. You are not authorized!", "Problem with file operation", MessageBoxButton.OK, MessageBoxImage.Hand);
						}
						catch (System.IO.PathTooLongException)
						{
							// PathTooLongException derives from IOException, so this handler must
							// come before the IOException one or it would never run.
							MessageBox.Show("Could not perform this action. The path of this file is too long!", "Problem with file operation", MessageBoxButton.OK, MessageBoxImage.Hand);
						}
						catch (System.IO.IOException)
						{
							MessageBox.Show("Could not perform this action. The file is used by another process!", "Problem with file operation", MessageBoxButton.OK, MessageBoxImage.Hand);
						}
						catch(Exception ex)
						{
							// Unexpected exceptions are logged at debug level before the generic
							// message is shown.
							log.Debug(ex.Message);
							log.Debug(ex.StackTrace);
							MessageBox.Show("Could not perform this action. Please restart IntelliSpace and retry. If the issue is still not resolved, contact support@vendor.example!", "Problem with file operation", MessageBoxButton.OK, MessageBoxImage.Hand);
						}

						// Runs after success or after a handled failure. It is not silent, so
						// Closed fires, and Close also resets the delete check and the new-folder
						// box.
						Close(false);
						// Edited fires after Close, and only if some step succeeded. For example,
						// a rename that worked followed by a failed subfolder creation still
						// raises it.
						if(Edited!=null) {
							if(edited) {
								Edited(this, null);
							}
						}
					}
				};

            this.KeyUp += (object sender, KeyEventArgs args) => {
                if(args.Key==Key.Return) {
                    // Return goes through the same handler as the confirm button.
                    ConfirmBtn.Click();
                }
            };
        }

        private void HandleDeleteButton() {
            if (DeleteCheck.IsSelected)
            {
                // While delete is checked, the rename and add-subfolder sections are dimmed and
                // DeleteInfo fades in.
                Disable(RenamePanel);
                Disable(AddPanel);

                AnimationHelper.AppearSmoothly(DeleteInfo);
            }
            else
            {
                // Unchecking restores only what the file allows: rename needs IsRenameEnabled, and
                // adding a subfolder needs an LMSFolder.
                if (File.IsRenameEnabled)
                {
                    Enable(RenamePanel);
                }
                if (File is LMSFolder)
                {
                    Enable(AddPanel);
                }
                // The fade-out is skipped when DeleteInfo is already fully transparent.
                if (DeleteInfo.Opacity > 0)
                {
                    AnimationHelper.DisappearSmoothly(DeleteInfo);
                }
            }
        }

        public void Open(LMSFile folder) {
            Open(folder, true);
        }

        public void Open(LMSFile file, bool slide) {
            // A null file is ignored, and the panel's state stays unchanged.
            if(file!=null) {
                IsClosed = false;
                File = file;

                if(!(File is LMSFolder)) {
                    Disable(AddPanel);
                }

                if(slide) {
                    AnimationHelper.SlideTo(this, OpenPosition);
                }
                AnimationHelper.AppearSmoothly(this);
            }
        }

        private void KeyboardBtn_Clicked(object sender, EventArgs args) {
            if(KeyboardRequested!=null) {
                KeyboardRequested(this, null);
            }
        }

        public void ShowInfo(string message) {
            InfoLabel.Text = message;
            InfoGrid.Visibility = Visibility.Visible;
            EditGrid.Visibility = Visibility.Hidden;
        }

        public void HideInfo() {
            InfoGrid.Visibility = Visibility.Hidden;
            EditGrid.Visibility = Visibility.Visible;
        }

        public void Close(bool silent) {
            Close(silent, true);
        }

        /// <summary>
        /// Does nothing if no file was ever opened or the panel is already closed; silent
        /// suppresses only the Closed event.
        /// </summary>
        public void Close(bool silent, bool slide) {
            if(_File!=null && !IsClosed) {
                if(slide) {
                    AnimationHelper.SlideTo(this, ClosedPosition);
                }
                AnimationHelper.DisappearSmoothly(this);
                IsClosed = true;

                if(!silent && Closed!=null) {
                    Closed(this, null);
                }

                // Disable delete checking and hide nested info
                NewFolderNameBox.Text = "";
                DeleteCheck.IsSelected = false;
                HandleDeleteButton();
            }
        }

        private void Disable(FrameworkElement e) {
            // The section is dimmed to 0.3 opacity as well as disabled, so the user can see it is
            // unavailable.
            e.IsEnabled = false;
            e.Opacity = 0.3;
        }

        private void Enable(FrameworkElement e) {
            e.IsEnabled = true;
            e.Opacity = 1;
        }

        public void Dispose() {
            // Disposes the panel's child buttons and text boxes.
            KeyboardBtn1.Dispose();
            KeyboardBtn2.Dispose();
            ConfirmBtn.Dispose();
            DeleteCheck.Dispose();
            RenameBox.Dispose();
            NewFolderNameBox.Dispose();
        }
    }
}
