/*
 * Abstract base for an item shown in views: it keeps a name, icon, id, class id, server number and
 * modification time. FullName and Icon raise PropertyChanged only on a real change, and ToString
 * returns DisplayText, which defaults to FullName.
 */
using System;
using System.ComponentModel;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using WelneTro.UiObject;

using NAME_ID = System.Int32;

namespace WelneTro.Common
{
	public abstract class ItemDisplayer : INotifyPropertyChanged
	{
		BitmapSource m_icon = null;
		int m_PrivateData = 0;

		ItemDisplayerAttribute m_nameObjectAttribute;

		public ItemDisplayerAttribute NameObjectAttributeAttribute
		{
			get { return m_nameObjectAttribute; }
			set { m_nameObjectAttribute = value; }
		}

		public virtual string DisplayText
		{
			get { return FullName; }
		}

		public virtual bool IsNameObjectDisplayer
		{
			get { return false; }
		}

		/// <summary>
		/// -1 marks an item whose id has not been set yet.
		/// </summary>
		int m_id = -1;
		public virtual NAME_ID Id
		{
			get { return m_id; }
			protected set { m_id = value; }
		}

		UiClassID m_objectClassId = (UiClassID)(-1);
		public virtual WelneTro.UiObject.UiClassID ObjectClassId
		{
			get { return m_objectClassId; }
			protected set { m_objectClassId = value; }
		}

		public int PrivateData
		{
			get { return m_PrivateData; }
			set { m_PrivateData = value; }
		}

		string m_fullName = "";
		public virtual string FullName
		{
			get { return m_fullName; }
			set
			{
				// The inequality check keeps repeated assignment of the same name from raising
				// PropertyChanged.
				if (m_fullName != value)
				{
					m_fullName = value;
					this.OnPropertyChanged("FullName");
				}
			}
		}

		/// <summary>
		/// Lets outside code set the id although the Id setter is protected, still going through
		/// the virtual property.
		/// </summary>
		public void SetID(int id)
		{
			this.Id = id;
		}

		public UiServerNO ServerNO
		{
			get;
			set;
		}

		public virtual BitmapSource Icon
		{
			get { return m_icon; }
			set
			{
				if (m_icon != value)
				{
					m_icon = value;
					OnPropertyChanged("Icon");
				}
			}
		}

		public bool HasGotImageFromServer { get; set; }
		public DateTime ModifiedTime { get; set; }

		public override string ToString()
		{
			return this.DisplayText;
		}

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string propertyName)
		{
			// With no subscribers the event is null, so this check avoids a
			// NullReferenceException.
			if (this.PropertyChanged != null)
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
		#endregion
	}

}
