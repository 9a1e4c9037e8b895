/*
 * Decides whether one context menu entry is shown by creating a new instance of its optional
 * predicate type on every call and asking it about the given parameter. An item with no predicate
 * type always shows. Any predicate that cannot be used hides the item.
 */
using System;

namespace Agilent.CyvaVik.UI.Shell.ViewModels
{
    /// <summary>
    /// Describes a context menu item.
    /// </summary>
    class ContextMenuItemViewModel
    {
        /// <summary>
        /// Gets the name of the context menu item.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets the command type.
        /// </summary>
        public Type CommandType { get; set; }

        /// <summary>
        /// Gets the target or receiver type.
        /// </summary>
        public Type Target { get; set; }

        /// <summary>
        /// Gets the predicate type of whether the context menu will be presented.
        /// </summary>
        public Type CanShow { get; set; }

        /// <summary>
        /// Determines whether can show the item.
        /// </summary>
        /// <param name="parameter"> The parameter of the can show predicate.</param>
        /// <returns>Return true, if can show the item.</returns>
        public bool CanShowItem(object parameter)
        {
            if (this.CanShow == null)
            {
                return true;
            }

            try
            {
                // CreateInstance needs a public parameterless constructor. If the type lacks one,
                // the call throws. If the type does not implement ICommandPredicate, the cast
                // yields null. Either way the method falls through to return false.
                ICommandPredicate predicate = Activator.CreateInstance(this.CanShow) as ICommandPredicate;
                if (predicate != null)
                {
                    return predicate.CanShow(parameter);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Check context menu command predicate", ex);
            }

            return false;
        }
    }
}
