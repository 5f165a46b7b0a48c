/*
 * Describes one roller of the bottom toolbar: its items, how to name and label them, the current
 * selection, and optional layout, width and command. The selection is held as a list, and
 * SelectedValue is a single-item view of it. The generic subclass lets callers pass typed
 * delegates and lists, which it stores in the object-based members.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using ViewSource = System.Func<Xamarin.Forms.View>;

#endregion

namespace App.Platform.Forms.Controls.BottomToolbars
{
	public class RollerEntryItem
	{
		public int SortPosition { get; set; }

		public string Title { get; set; }

		public List<object> ItemsSource { get; set; }

		public Func<object, string> NameSelector { get; set; }

		public Func<List<object>, string> NamesSelector { get; set; }

		public string NameSelectorBinding { get; set; }

		public Func<object, string> LabelSelector { get; set; }

		public Action<List<object>> UpdateAction { get; set; }

		public object SelectedValue
		{
			get => SelectedValues.FirstOrDefault();
			set
			{
				// Assigning replaces the whole list: null gives an empty list, and any other value
				// gives a list of that one value.
				this.SelectedValues = value != null ? new List<object>() {value} : new List<object>();
			}
		}

		public List<object> SelectedValues { get; private set; } = new List<object>();

		public ICommand Command { get; set; }

		public LayoutOptions? LayoutOptions { get; set; } = default;

		public bool IsBoolValue { get; set; }

		public bool IsMultiSelection { get; set; }

		public ViewSource ItemHeaderLayout { get; set; }

		public Action HeaderLayoutUpdateRequested { get; set; }

		public Func<View, View> ItemLayout { get; set; }

		/// <summary>
		/// -1 is the Xamarin.Forms value for no width request.
		/// </summary>
		public double Width { get; set; } = -1;

		public void OnChangeSelectedValues(object obj)
		{
			// This toggles membership: a value already selected is removed, and any other value is
			// added.
			if (SelectedValues.Contains(obj))
				SelectedValues.Remove(obj);
			else SelectedValues.Add(obj);
		}
	}

	public sealed class RollerEntryItem<T> : RollerEntryItem where T : class
	{
		public Func<T, string> SetLabelSelector
		{
			// Each wrapper casts with as, so an item that is not a T reaches the typed delegate as
			// null.
			set => LabelSelector = v => value(v as T);
		}

		public List<T> SetItemsSource
		{
			set => ItemsSource = new List<object>(value ?? Enumerable.Empty<object>());
		}

		public Action<List<T>> SetUpadateAction
		{
			set => UpdateAction = v =>
			{
				var list = new List<T>();
				foreach (var x in v)
				{
					list.Add(x as T);
				}
				value(list);
			};
		}

		public Func<T, string> SetNameSelector
		{
			set => NameSelector = v => value(v as T);
		}

		public Func<List<object>, string> SetNamesSelector
		{
			set => NamesSelector = value;
		}
	}
}
