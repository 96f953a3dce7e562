/*
 * A set-backed image collection exposed through the ICollection and IReadOnlyCollection
 * interfaces. It silently drops nulls and duplicates on add, reports removal success, and
 * enumerates in the set's unspecified order.
 */
using Sydalin.DAM.Core.Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Sydalin.DAM.Core.Models.Nodes
{
    internal class CatalogNodeImages : ICollection<IDAMImageModel>, IReadOnlyCollection<IDAMImageModel>
    {
        public int Count => _images.Count;
        public bool IsReadOnly => false;

        /// <summary>
        /// Duplicates are judged by the image model's Equals and GetHashCode; a second Add of an
        /// equal model changes nothing and reports nothing.
        /// </summary>
        private readonly HashSet<IDAMImageModel> _images = new HashSet<IDAMImageModel>();

        #region ICollection Methods

        public void Add(IDAMImageModel model)
        {
            // Null images are ignored instead of being stored in the set.
            if(model == null)
            {
                return;
            }

            _images.Add(model);
        }

        public void Clear()
        {
            _images.Clear();
        }

        public bool Contains(IDAMImageModel item)
        {
            return _images.Contains(item);
        }

        public void CopyTo(IDAMImageModel[] array, int arrayIndex)
        {
            _images.CopyTo(array, arrayIndex);
        }

        public bool Remove(IDAMImageModel model)
        {
            // Returns false when the image was not present, so callers can tell whether anything
            // changed.
            return _images.Remove(model);
        }

        public IEnumerator<IDAMImageModel> GetEnumerator()
        {
            return _images.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion ICollection Methods
    }
}
