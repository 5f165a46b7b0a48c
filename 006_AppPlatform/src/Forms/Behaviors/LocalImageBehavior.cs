/*
 * Image behavior that only stores a Source string and adds no logic.
 */
using System;
using Xamarin.Forms;

namespace App.Platform.Forms.Behaviors
{
    public class LocalImageBehavior : Behavior<Image>
    {
        public String Source { get; set; }
    }
}
