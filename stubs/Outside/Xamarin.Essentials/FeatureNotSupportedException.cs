// Stand-in for Xamarin.Essentials (its netstandard build throws here): a device feature this machine lacks.
using System;

namespace Xamarin.Essentials
{
    public class FeatureNotSupportedException : NotSupportedException
    {
    }
}
