/*
 * Bindable tree node used for choosing people: each property setter stores the value and raises
 * PropertyChanged through ViewModelBase with the property's name, so bound views refresh.
 * ChildList holds nested nodes of the same type, which forms a tree. The copy constructor builds a
 * node with the same values and a new list holding the same child objects, so adding or removing
 * children in the copy leaves the source list unchanged, while edits to a shared child show in
 * both.
 */
using System;
using System.Collections.Generic;
using _3DMeetingBar.UI.Common;

namespace _3DMeetingBar.UI.Windows.Models.Common
{
    class PersonSelectedItem: ViewModelBase
    {
        private string m_id;
        private string m_nickName;
        private string m_mobile;
        private bool enabled;
        private string m_headImg;
        private bool selected;
        private bool type;
        private bool m_isExpanded;
        private List<PersonSelectedItem> m_childList;
        /// <summary>
        /// A new node starts enabled, unselected and collapsed, with an empty child list; id,
        /// nickName, mobile and headImg stay null, and Type stays false.
        /// </summary>
        public PersonSelectedItem() 
        {
            ChildList = new List<PersonSelectedItem>();
            Enabled = true;
            Selected = false;
            isExpanded = false;
        }
        /// <summary>
        /// Both item and item.ChildList must be non-null; a null list makes the List constructor
        /// throw ArgumentNullException.
        /// </summary>
        public PersonSelectedItem(PersonSelectedItem item)
        {
            id = item.id;
            nickName =item.nickName;
            mobile = item.mobile;
            Enabled = item.Enabled;
            headImg = item.headImg;
            Selected = item.Selected;
            isExpanded = item.isExpanded;
            Type = item.Type;
            ChildList = new List<PersonSelectedItem>(item.ChildList);
        }
        public string nickName
        {
            get { return m_nickName; }
            set
            {
                m_nickName = value;
                // The raised name must match the property name exactly, including its lowercase
                // spelling, because bindings look it up by this string.
                this.OnPropertyChanged("nickName");
            }
        }
        public string mobile
        {
            get { return m_mobile; }
            set
            {
                m_mobile = value;
                this.OnPropertyChanged("mobile");
            }
        }
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                enabled = value;
                this.OnPropertyChanged("Enabled");
            }
        }

        public string headImg
        {
            get { return m_headImg; }
            set
            {
                m_headImg = value;
                this.OnPropertyChanged("headImg");
            }
        }
        public bool Selected
        {
            get { return selected; }
            set
            {
                selected = value;
                this.OnPropertyChanged("Selected");
            }
        }
        public string id
        {
            get { return m_id; }
            set
            {
                m_id = value;
                this.OnPropertyChanged("id");
            }
        }
        public List<PersonSelectedItem> ChildList
        {
            get { return m_childList; }
            set
            {
                m_childList = value;
                // Only replacing the whole list raises a notification; adding to or removing from
                // the existing List<T> raises none, because List<T> does not report changes.
                this.OnPropertyChanged("ChildList");
            }
        }
        public bool Type 
        {
            get { return type; }
            set
            {
                type = value;
                this.OnPropertyChanged("Type");
            }
        }
        public bool isExpanded
        {
            get { return m_isExpanded; }
            set
            {
                m_isExpanded = value;
                this.OnPropertyChanged("isExpanded");
            }
        }
        
    }
}
