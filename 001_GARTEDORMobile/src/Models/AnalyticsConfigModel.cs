/*
 * Holds an enabled flag and a key string, and raises PropertyChanged only when a setter receives a
 * value that differs from the current one, so bound views refresh without redundant notifications.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.Models
{
	public class AnalyticsConfigModel : INotifyPropertyChanged
	{
		bool enabled;
		public bool Enabled { get { return enabled; } set { if (enabled == value) return; enabled = value; OnPropertyChanged(new PropertyChangedEventArgs(nameof(Enabled))); } }

		string key;
		/// <summary>
		/// The ordinal comparison treats null and an empty string as different, so switching
		/// between them still raises a notification.
		/// </summary>
		public string Key { get { return key; } set { if (string.Equals(key, value, StringComparison.Ordinal)) return; key = value; OnPropertyChanged(new PropertyChangedEventArgs(nameof(Key))); } }

		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
		{
			PropertyChanged?.Invoke(this, eventArgs);
		}
	}
}
