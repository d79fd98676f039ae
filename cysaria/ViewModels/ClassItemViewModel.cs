/*
 * Holds class entries for display: ClassItem records one class reached by host address and port,
 * by full URL, or as a local entry. ClassItemViewModel is an items control whose Titles collection
 * callers fill and empty through AddItem and RemoveItem.
 */
using TELVAREN.WPF.Controls.Composition;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace TELVAREN.QUATELOR.ScratchPad.ViewModels
{
    public class ClassItem
    {
        public string Id { get; set; } = "";
        public string HostIp { get; set; } = "";
        public string HostPort { get; set; } = "";
        public string FullUrl { get; set; } = "";
        public String ClassKey { get; set; } = "";
        public String CreatedBy { get; set; } = "";

        public String Title { get; set; } = "";

        public bool IsRemote { get; set; }
        public bool IsLocal { get; set; }

        /// <summary>
        /// Remote-host entry; IsLocal is forced to false, and FullUrl and ClassKey keep their empty
        /// defaults.
        /// </summary>
        public ClassItem(string title, string id, string hostIp, string hostPort, bool isRemote, string createdBy)
        {
            this.Title = title;
            this.Id = id;
            this.HostIp = hostIp;
            this.HostPort = hostPort;
            this.IsRemote = isRemote;
            this.IsLocal = false;
            this.CreatedBy = createdBy;
        }

        public ClassItem(string fullUrl, String name)
        {
            this.FullUrl = fullUrl;
            this.Title = name;
            this.IsLocal = false;
        }

        /// <summary>
        /// Only this constructor can set IsLocal to true; the host, URL and creator fields stay
        /// empty.
        /// </summary>
        public ClassItem(String name, bool isLocal)
        {
            this.IsLocal = isLocal;
            this.Title = name;
        }
    }

    public class ClassItemViewModel : ItemsControl
    {
        public ObservableCollection<ClassItem> Titles { get; set; } = new ObservableCollection<ClassItem>();

        public ClassItemViewModel()
        {

        }

        public void AddItem(ClassItem _item)
        {
            System.Console.WriteLine("adding item");
            // Titles has a public setter, so it may have been replaced with null; a fresh
            // collection is created before the item is added.
            if (Titles == null)
            {
                Titles = new ObservableCollection<ClassItem>();
            }
            Titles.Add(_item);
        }

        public void RemoveItem(ClassItem _item)
        {
            Titles.Remove(_item);
        }

    }
}
