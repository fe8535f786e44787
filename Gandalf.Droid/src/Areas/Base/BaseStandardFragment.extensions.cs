#nullable enable

using System.Collections.Generic;
using System.Linq;
using Android.Views;
using AndroidX.ConstraintLayout.Widget;
using Gandalf.Droid.Shared.ViewControls;

namespace Gandalf.Droid.Areas.Base
{
    /// <summary>
    /// Helpers shared by fragments that build their views in code and lay them out with
    /// ConstraintLayout.
    /// </summary>
    public static class BaseStandardFragmentExtensions
    {
        #region Sequence helpers

        /// <summary>
        /// Conditionally concatenates the specified <paramref name="second"/> sequence to the end of the <paramref name="first"/> sequence if the given <paramref name="condition"/> is true.<para/>
        /// An extension method that applies Concat based on a boolean condition, focusing on readability and conditional logic.<para/>
        /// This method offers both concise syntax and semantic clarity, making it ideal for conditional Concat and improving code readability.<para/>
        /// Example usage:<para/>
        /// Concat if condition is true:<para/>
        /// var finalCollection = collectionA.Concat(collectionB, winterIsComing);
        /// </summary>
        public static IEnumerable<View> Concat(this IEnumerable<View> first, IEnumerable<View> second, bool condition)
        {
            // When the condition is false the first sequence is returned as it is, so no items
            // from the second sequence are enumerated.
            return (condition) ? first.Concat(second) : first;
        }

        #endregion

        #region Main Methods

        /// <summary>
        /// Edits the layout's current constraints in one pass: the callback changes a copy and the
        /// result is written back to the layout.
        /// </summary>
        public static void SetupConstraints(this ConstraintLayout layout, System.Action<ConstraintSet> action)
        {
            var constraintSet = new ConstraintSet();
            // Cloning first keeps every constraint the layout already has; a fresh set alone would
            // replace them with only what the callback adds.
            constraintSet.Clone(layout);
            action(constraintSet);
            // Nothing reaches the layout until this call, so the callback must not expect its
            // changes to show before it returns.
            constraintSet.ApplyTo(layout);
        }

        #endregion
    }

}
