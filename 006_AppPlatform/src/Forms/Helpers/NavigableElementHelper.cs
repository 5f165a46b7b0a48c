/*
 * Extension methods that edit the StyleClass list of Forms elements and look up a Style for a
 * Span. Each edit builds a new list and assigns it back rather than changing the existing list.
 * Span styles come from the page's resources first, then from the global resource service.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Xamarin.Forms;
using App.Platform.Ioc;
using App.Platform.Services.ResourceService;
using App.Platform.Services.Navigation;
using App.Platform.Providers;
using App.Platform.Forms.Controls;

namespace App.Platform.Forms.Helpers
{
	public static class NavigableElementHelper
	{
		/// <summary>
		/// When StyleClass is null, or does not contain classNames, the whole list is replaced by
		/// just classNames, dropping any other classes. When classNames is already present, nothing
		/// changes. Returns the element for chaining.
		/// </summary>
		public static T SetStyleClass<T>(this T element, string classNames) where T : NavigableElement
		{
			if (element.StyleClass == null)
			{
				element.StyleClass = new List<string>()
				{
					classNames
				};
			}
			else
			{
				if (!element.StyleClass.ToList().Contains(classNames))
				{
					element.StyleClass = new List<string>()
					{
						classNames
					};
				}
			}

			return element;
		}

		public static T WithStyleClass<T>(this T element, string classNames) where T : NavigableElement
		{
			return element.SetStyleClass(classNames);
		}

		/// <summary>
		/// StyleClass must be non-null here, since ToList throws on null. Copying and reassigning
		/// makes the StyleClass setter run with the new contents.
		/// </summary>
		public static void AddStyleClass(this NavigableElement element, string className)
		{
			var list = element.StyleClass.ToList();

			list.Add(className);

			element.StyleClass = list;
		}

		public static void DeleteStyleClass(this NavigableElement element, string className)
		{
			var list = element.StyleClass.ToList();

			list.RemoveAll(x => x == className);

			element.StyleClass = list;
		}

		public static void ReplaceStyleClass(this NavigableElement element, string removeClassName, string addClassName)
		{
			var list = element.StyleClass.ToList();

			list.RemoveAll(x => x == removeClassName);

			list.Add(addClassName);

			element.StyleClass = list;
		}

		/// <summary>
		/// Assigning a copy with the same classes makes the setter run again and reapply the
		/// styles.
		/// </summary>
		public static void ReloadStyleClass(this NavigableElement element)
		{
			element.StyleClass = element.StyleClass.ToList();
		}

		/// <summary>
		/// Without a page, uses the navigation service's top page; if that is not a ContentPage,
		/// the style is left unchanged.
		/// </summary>
		public static void SetStyle(this Span element, string styoeNames, ContentPage page = null)
		{
			if (page == null)
			{
				if (Resolver.Resolve<INavigationService>().TopPage is ContentPage contentPage)
				{
					page = contentPage;
				}
				else
				{
					return;
				}
			}

			page.Resources.TryGetValue(styoeNames, out object customStyle);

			if (customStyle is Style style)
			{
				element.Style = style;

				return;
			}

			IResourceDictionaryService resourceDictionary = Resolver.Resolve<IResourceDictionaryService>();

			element.Style = resourceDictionary.GetGlobalResource<Style>(styoeNames);
		}
	}
}
