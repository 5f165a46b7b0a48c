/*
 * Finds the loaded assemblies whose full names match a fixed list of regular expressions and
 * records them in that list's order. The constructor runs the scan once, then falls back to using
 * the app assembly as the base assembly when no base assembly matched. Three pattern positions
 * also fill the BaseAssembly, AppAssembly and RuntimeAppAssembly roles. Code that walks
 * AppAssemblies, such as autoregistration, sees the assemblies in this order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Xamarin.Forms.Internals;

namespace App.Platform.Forms
{
    public class AppDomain
    {
        public static string[] AppAssemblyNameSubstrings { get; set; } = { "App.", "Member.", "Pro." };
        public static string BaseAssemblyNameSubstring { get; set; } = ".Base";

        public IEnumerable<Assembly> AppAssemblies { get; protected set; }
        public Assembly BaseAssembly { get; protected set; }
        public Assembly AppAssembly { get; protected set; }
        public Assembly RuntimeAppAssembly { get; protected set; }

        public AppDomain()
        {
            OrderAssemblies();
            BaseAssembly = BaseAssembly ?? AppAssembly;
        }

        protected void OrderAssemblies()
        {
            // Each pattern ends in a comma because FullName reads "Name, Version=...", so the
            // comma anchors the match to the whole simple name. For example, "Member.Base,
            // Version=..." matches position 2 but not position 4, because of the (?!Base)
            // lookahead.
            string[] namesPatterns = {
                                          @"^App\.Platform,",
                                          @"^App\.Platform.(iOS|Droid),",
                                          @"^(Member|Pro)\.Base,",
                                          @"^(Member|Pro)\.Base\.(iOS|Android),",
                                          @"^(Member|Pro)\.(?!Base)\w+,",
                                          @"^(Member|Pro)\.(?!Base)\w+\.(iOS|Android),",
                                          @"^Brasalia\.Core,",
                                      };

            var orderedAssemblies = new List<Assembly>();
            for (int i = 0; i < namesPatterns.Length; i++)
            {
                var pattern = namesPatterns[i];
                // Only the first loaded assembly matching each pattern is kept, so the list has at
                // most seven entries, and a pattern with no match is skipped.
                var asm = System.AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(x => Regex.IsMatch(x.FullName, pattern));
                if (asm != null)
                {
                    orderedAssemblies.Add(asm);
                    // These role checks depend on pattern positions, so reordering the array
                    // changes which assembly fills each role.
                    if (i == 2)
                    {
                        BaseAssembly = asm;
                    }
                    else if (i == 4)
                    {
                        AppAssembly = asm;
                    }
                    else if (i == 5)
                    {
                        RuntimeAppAssembly = asm;
                    }
                }
            }
            AppAssemblies = orderedAssemblies;
        }
    }
}
