/*
 * Gives an edit screen a working copy of a model. The object passed in is kept as the original,
 * and a JSON round-trip produces the editable Model. SaveChanges writes the copy's serialized
 * state back onto the original in place. Rollback throws away edits by cloning the original again.
 */
using System;

using MvvmCross.ViewModels;

using Newtonsoft.Json;

namespace Gandalf
{
    public abstract class AbstractEditViewModel<T> : MvxViewModel<T> where T : class
    {
        protected AbstractEditViewModel()
        {
        }

        protected AbstractEditViewModel(T model)
        {
            SetModelOnMvxStart(model);
        }

        public T Model { get; private set; }

        protected T OriginalModel { get; private set; }

        public void SetModelOnMvxStart(T model)
        {
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            OriginalModel = model;
            CloneOriginal(model);
        }

        public virtual void SaveChanges()
        {
            // The existing original is populated rather than replaced, so code holding a reference
            // to it sees the saved values. Replace makes nested objects and collections be rebuilt
            // rather than merged into, so list items are not appended twice.
            JsonConvert.PopulateObject(JsonConvert.SerializeObject(Model), OriginalModel,
                new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace });
        }

        public void Rollback()
        {
            CloneOriginal(OriginalModel);
            // Model is now a new instance, so bound views must re-read every property.
            RaiseAllPropertiesChanged();
        }

        private void CloneOriginal(T original)
        {
            var serialized = JsonConvert.SerializeObject(original);
            Model = JsonConvert.DeserializeObject(serialized, typeof(T)) as T;
        }
    }
}
