/*
 * Base for persistable elements that keep only a Path and, once deserialized inside a Panel, swap
 * themselves for the live player built by the subclass's CreatePlayerInstance. The serialization
 * hooks do nothing by default, and ToJson returns a fixed string.
 */
using System.Collections.Generic;


using System.Windows;
using System.Windows.Controls;
using TELVAREN.Utils.IO;




namespace TELVAREN.WPF.Controls.Player.PlaceHolder
{
    public abstract class VideoPlaceHolder : FrameworkElement, TELVAREN.Utils.IO.IPersistent
    {
        public abstract FrameworkElement CreatePlayerInstance(string path);
        public string Path { get; set; }

        /// <summary>
        /// Creates a placeholder for the given path; after deserialization it replaces itself with the player instance.
        /// </summary>
        public VideoPlaceHolder(string path)
        {
            Path = path;

        }
        public VideoPlaceHolder()
        { // used for serialization
            

        }

        public virtual void PrepareForSerialization()
        {
            
        }
        public virtual void FinishPreparation()
        {
            
        }
        public virtual void InitAfterDeserialization()
        {
            if (Parent != null)
            {
                // Order matters: the player is added before this element is removed, and the
                // parent is saved first because Parent is null after removal; that saved parent
                // becomes HookParent for EyeSIGHTInterface. Copying RenderTransform keeps the
                // placeholder's placement. The casts assume Parent is a Panel.
                FrameworkElement fwe = CreatePlayerInstance(Path);
                fwe.RenderTransform = this.RenderTransform;

                ((Parent as Panel)).Children.Add(fwe);

                FrameworkElement hookParent = Parent as FrameworkElement;
                ((Parent as Panel)).Children.Remove(this);
                if (fwe is EyeSIGHTInterface)
                {
                    (fwe as EyeSIGHTInterface).HookParent = hookParent;
                }
            }
        }


        public string ToJson()
        {
            return "{Videoplaceholder}";
        }
    }
}
