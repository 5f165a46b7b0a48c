/*
 * Brings an observable collection into the order and content of a new list using in-place inserts,
 * moves and removals instead of rebuilding it.
 */
using System.Collections.Generic;
using App.Platform.Utils;

namespace App.Platform.Extensions
{
    public static class ObservableExtensions
    {
        public static void UpdateCollection<T>(this ReorderedObservableCollection<T> collection, IList<T> newCollection)
        {
            if (newCollection == null || newCollection.Count == 0)
            {
                collection.Clear();
                return;
            }
            
            var index = 0;
            foreach (var item in newCollection)
            {
                if (collection.Count > index)
                {
                    var oldIndex = collection.IndexOf(item);
                    if (oldIndex < 0)
                    {
                        collection.Insert(index, item);
                    }
                    else if (oldIndex > index)
                    {
                        collection.Move(oldIndex, index);
                    }
                    else if (!EqualityComparer<T>.Default.Equals(collection[index], item))
                    {
                        collection.Insert(index, item);
                    }
                }
                else
                {
                    collection.Add(item);
                }

                index++;
            }

            // Old [A,B,C] with new [C,A]: C moves to 0, A already sits at 1, then B at index 2 is
            // removed.
            while (collection.Count > newCollection.Count)
            {
                collection.RemoveAt(index);
            }
        }
    }
}
