/*
 * Builds a horizontal toolbar with one button per registered roller entry. WithValues queues a
 * factory rather than an entry, so its getters run again on every Build. Build clears and
 * recreates all buttons, and Update just rebuilds. A button with enough items opens a hidden
 * Picker. Picking a different item relabels the button and passes the selection to the entry's
 * update action.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using App.Platform.Ioc;
using App.Platform.Localization;
using App.Platform.Services.ResourceService;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

#endregion

namespace App.Platform.Forms.Controls.BottomToolbars
{
	public class RollersBottomToolbar : BaseBottomToolbar
	{
		public bool HasEntries => EntryCreators.Any();
		
		protected readonly List<Func<RollerEntryItem>> EntryCreators = new List<Func<RollerEntryItem>>();

		public RollersBottomToolbar WithValues<T>(Func<List<T>> valuesGetter, Func<T> selectedGetter, string nullValueAlias, Action<T> onUpdate = null) where T : class
		{
			EntryCreators.Add(() => new RollerEntryItem<T>
			{
				SelectedValue = selectedGetter?.Invoke(),
				SetItemsSource = valuesGetter?.Invoke() ?? new List<T>(),
				SetNameSelector = v => v?.ToString() ?? Resolver.Resolve<ILocalization>().AllOptions,
				NameSelectorBinding = ".",
				SetLabelSelector = v => v?.ToString()?.ToUpper() ?? nullValueAlias,
				SetUpadateAction = v => onUpdate?.Invoke(v.FirstOrDefault()),
			});
			return this;
		}

		public virtual RollersBottomToolbar Build()
		{
			Children.Clear();
			// OrderBy is stable, so entries with equal SortPosition keep their registration order.
			var entries = EntryCreators.Select(i => i()).OrderBy(i => i.SortPosition).ToArray();

			if (entries.Any())
			{
				var lastEntry = entries.Last();
				lastEntry.LayoutOptions ??= LayoutOptions.EndAndExpand;

				var firstEntry = entries.First();
				firstEntry.LayoutOptions ??= LayoutOptions.StartAndExpand;

				// Only unset options are filled. With three entries, the first gets
				// StartAndExpand, the second CenterAndExpand and the third EndAndExpand. With two
				// entries, the middle range is empty.
				entries.Skip(1).Take(entries.Length - 2).ForEach(x => x.LayoutOptions ??= LayoutOptions.CenterAndExpand);
			}

			if (entries.Length == 1)
			{
				var firstEntry = entries.First();
				// A lone entry always takes the global resource, overriding both the EndAndExpand
				// set above and any preset value.
				firstEntry.LayoutOptions = Resolver.Resolve<IResourceDictionaryService>().GetGlobalResource<LayoutOptions>("SingleButtonLayoutOptions");
			}

			foreach (var item in entries)
			{
				var picker = new Picker
				{
					WidthRequest = 1,
					Margin = -1,
					Opacity = 0
				};

				var button = new Button
				{
					StyleClass = new[] {"RollersBottomToolbarButton"},
					VerticalOptions = LayoutOptions.Center,
					Text = item.LabelSelector?.Invoke(item.SelectedValue),
					HorizontalOptions = item.LayoutOptions ?? default,
					WidthRequest = item.Width,
					Command = item.Command
				};

				Children.Add(button);

				if (item.Command != null)
					button.Command = item.Command;
				else if (item.ItemsSource == null || item.ItemsSource.Count <= 1)
					button.StyleClass = new[] {"RollersBottomToolbarButton", "RollesBottomToolbarButtonLocked"};
				else
				{
					button.Command = new Command(() =>
					{
						Device.BeginInvokeOnMainThread(() => { picker.Focus(); });
					});

					picker.Unfocused += (sender, e) =>
					{
						if (picker.SelectedIndex >= 0 && picker.SelectedIndex < item.ItemsSource.Count)
						{
							var current = item.ItemsSource[picker.SelectedIndex];
							// This is a reference comparison on object, so picking the same item
							// again triggers no update.
							if (current != item.SelectedValue)
							{
								item.SelectedValue = current;
								button.Text = item.LabelSelector?.Invoke(item.SelectedValue);
								item.UpdateAction(item.SelectedValues);
							}
						}
					};
					picker.ItemsSource = item.ItemsSource;
					picker.ItemDisplayBinding = new Binding(item.NameSelectorBinding);
					picker.SelectedItem = item.SelectedValue;
					Children.Add(picker);
				}
			}
			return this;
		}

		public override void Update()
		{
			Build();
		}
	}
}
