/*
 * Attribute that stores a XAML name string unchanged in XamlName.
 */
using System;

namespace App.Platform.Ioc
{
    public class XamlRefAttribute : Attribute
    {
        public string XamlName { get; }

        public XamlRefAttribute(string xamlName)
        {
            XamlName = xamlName;
        }
    }
}
