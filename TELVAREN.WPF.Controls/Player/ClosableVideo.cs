/*
 * Provides the shared behavior for video panels that sit in a WPF Panel. A "not found" label is
 * made visible when no file exists at Path. Closing removes the panel with an animation, raises
 * Closed and then calls the subclass's OnDeleted. For serialization, PrepareForSerialization swaps
 * the control for a placeholder built by the subclass and FinishPreparation puts the control back,
 * so the two must be called as a pair.
 */
namespace TELVAREN.WPF.Controls.Player
{
using Helpers;
using Interfaces;
using System;
using System.Windows.Media;
using System.IO;
using System.Windows.Controls;

using System.Windows;
using log4net;
using System.Windows.Media.Animation;
using System.Collections.Generic;
using TELVAREN.Utils.IO;
using Newtonsoft.Json;

/// <summary>
/// Base class for video panels that can be closed and serialized
/// </summary>
public abstract class ClosableVideo : UserControl, IVideo, IItemDeleted, IPersistent {
    /// <summary>
    /// Parent recorded by PrepareForSerialization so that FinishPreparation can put the control
    /// back; it stays null if the control had no Panel parent.
    /// </summary>
    private Panel CurrentParent;
    public string Path;
    public event EventHandler Closed;
    private PlaceHolder.VideoPlaceHolder Holder;
    protected TextBlock NotFoundText;

    public ClosableVideo(string path) : this() {
        Path = path;
        InitText();
    }

    public ClosableVideo() {}

    virtual public void Release(){ }

    /// <summary>
    /// Only the path constructor runs this, so after the parameterless constructor NotFoundText
    /// stays null. The label is created here but not added to any visual tree.
    /// </summary>
    private void InitText() {
        NotFoundText = new TextBlock();
        NotFoundText.Visibility = Visibility.Collapsed;
        NotFoundText.Text = LangSource.Get("VideoNotFound");
        if (!File.Exists(Path)) {
            NotFoundText.Visibility = Visibility.Visible;
        }
        NotFoundText.FontSize = 18;
        NotFoundText.FontFamily = Application.Current.FindResource("Poppins") as FontFamily;
        NotFoundText.Foreground = Brushes.White;
        NotFoundText.VerticalAlignment = VerticalAlignment.Center;
        NotFoundText.HorizontalAlignment = HorizontalAlignment.Center;
    }

    // Close video panel: remove it from parent with nice disppear animation 
    virtual public void Close() {
        // Nothing happens unless the parent is a Panel. When that parent is a GroupCanvas, the
        // whole group is removed from its own parent and becomes the target, so Closed is raised
        // with the group as sender. An exception while removing or starting the animation is
        // swallowed, and then neither Closed nor OnDeleted runs.
        if (this.Parent != null && this.Parent is Panel) {
            try {
                FrameworkElement target = this;
                if (this.Parent != null) {
                    Panel parent = this.Parent as Panel;

                    if (parent is Composition.GroupCanvas) {
                        target = parent;
                        parent = parent.Parent as Panel;
                    }

                    if (parent != null) {
                        parent.Children.Remove(target);
                    }
                }
                AnimationHelper.DisappearSmoothly(target, (a,b) => {
                    if (Closed != null) {
                        Closed.Invoke(target, EventArgs.Empty);
                    }
                    OnDeleted();
                });
            }
            catch (Exception) { }
        }
    }
    
    public abstract void OnDeleted();

    // Prepare sor serialization: create place holder instead of itself
    public void PrepareForSerialization() {
        if (this.Parent != null && this.Parent is Panel) {
            CurrentParent = (this.Parent as Panel);
            CurrentParent.Children.Remove(this);
            Holder = CreatePlaceHolder(this.Path);
            Holder.RenderTransform = this.RenderTransform;
            CurrentParent.Children.Add(Holder);
        }
    }

    // Finish preparation for serialization: revert back panels as normal
    public void FinishPreparation() { 
        // Re-adding appends the control at the end of the parent's Children, not at its earlier
        // index. Does nothing if PrepareForSerialization found no Panel parent.
        if (CurrentParent != null) {
            CurrentParent.Children.Add(this);
            CurrentParent.Children.Remove(Holder);
        }
    }

    abstract protected PlaceHolder.VideoPlaceHolder CreatePlaceHolder(String path);

    public virtual void InitAfterDeserialization() {
    }

    public string ToJson() {
        return "{Closable video}";
    }
}
}
