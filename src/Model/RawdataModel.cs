/*
 * Defines a WPF-bindable item type and the classes that JSON is parsed into. AseData holds display
 * fields such as title, URL and image source. It raises change notification only for its two
 * Visibility properties, so a bound view refreshes the red point and advert markers live, while
 * changes to its other properties are not announced. JsonToObjectRoot wraps a type string and a
 * JsonToObject payload, whose string code and list of JsonToObjectData entries carry the raw
 * per-item fields.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;

namespace TrayBox.Model
{
    public class AseData : INotifyPropertyChanged
    {
        public int Id { get; set; }
        public int AdId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Url { get; set; }
		public string NUrl { get; set; }
        public string MessageName { get; set; }

        public ImageSource Source { get; set; }

        private Visibility redPointVisibility;
        public Visibility RedPointVisibility
        {
            get
            {
                return redPointVisibility;
            }
            set
            {
                redPointVisibility = value;
                // Checks for subscribers first, because invoking a null event would throw.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("RedPointVisibility"));
                }
            }
        }
        private Visibility advert;
        public Visibility  Advert
        {
            get
            {
                return advert;
            }
            set
            {
                advert = value;
                if (PropertyChanged != null)
                {
                    // The literal name passed here must match the property name, or bindings on
                    // Advert will not refresh.
                    PropertyChanged(this, new PropertyChangedEventArgs("Advert"));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    [Serializable]
    public class JsonToObjectRoot
    {
        public string ASEType { get; set; }
        public JsonToObject ASEData { get; set; }
    }
    /// <summary>
    /// 仅用于Json解析，请勿直接用于窗口
    /// </summary>
    [Serializable]
    public class JsonToObject
    {
        /// <summary>
        /// 返回结果 全部字符串方式 获得结果请自行解析
        /// </summary>
        public string code { get; set; }
        public List<JsonToObjectData> data { get; set; }
    }

    /// <summary>
    /// Json解析成对象后的内置的结构
    /// </summary>
    [Serializable]
    public class JsonToObjectData
    {
        /// <summary>
        /// Defaults to -1 so that an entry whose id is never assigned can be told apart from an id
        /// of 0.
        /// </summary>
        private int _id = -1;
        public int id
        {
            get { return _id; }
            set { _id = value; }
        }
        public int advert { get; set; }
        public string adUrl { get; set; }
        public string adi { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public string nurl { get; set; }
        public string messagename { get; set; }
    }
}
