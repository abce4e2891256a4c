using System;
using System.Collections.Generic;
using Brinotec.Common;
using System.Linq;

namespace Brinotec.Client.Infrastructure
{
    /// <summary>
    /// Class to assist with keeping track of model additions, updates, and deletions.
    /// </summary>
    /// <typeparam name="T">Type of Model</typeparam>
    public class ModelCrudManager<T>
    {
        /// <summary>
        /// List of added models to sync
        /// </summary>
        public List<Model<T>> AddedModels
        {
            get;
            protected set;
        }

        /// <summary>
        /// List of updated models to sync
        /// </summary>
        public List<Model<T>> UpdatedModels
        {
            get;
            protected set;
        }

        /// <summary>
        /// List of deleted models to sync
        /// </summary>
        public List<Model<T>> RemovedModels
        {
            get;
            protected set;
        }

        public ModelCrudManager()
        {
            AddedModels = new List<Model<T>>();

            UpdatedModels = new List<Model<T>>();

            RemovedModels = new List<Model<T>>();
        }

        /// <summary>
        /// Add or Update Model
        /// </summary>
        /// <remarks>Passing in a model with an invalid id will queue it as an add.  Passing in a model with a valid id will queue it like an update.</remarks>
        /// <param name="model">Model in question.</param>
        public void AddOrUpdateModel(Model<T> model)
        {
            // A null or empty ID means the model has never been saved, so it is queued as an add.
            if (model.ID == null || string.IsNullOrEmpty(model.ID.ToString()))
            {
                
                // Adds are not deduplicated; adding the same unsaved model twice queues it twice.
                AddedModels.Add(model);
               

                return;
            }

            // IDs are compared by string form, so IDs of different types with equal text match; a
            // later update replaces the earlier one for that ID.
            Model<T> updateModel = UpdatedModels.FirstOrDefault(m => m.ID.ToString().Equals(model.ID.ToString()));

            if (updateModel != null)
            {
                UpdatedModels.Remove(updateModel);
            }

            UpdatedModels.Add(model);
        }

        /// <summary>
        /// Unsaved models are matched with the caller's comparison because they have no ID; they
        /// are simply dropped and never queued as removals.
        /// </summary>
        public void RemoveModel(Model<T> model, Func<Model<T>,Model<T>,bool> comparison)
        {
            if (model.ID == null || string.IsNullOrEmpty(model.ID.ToString()))
            {
                Model<T> addedModel = this.AddedModels.FirstOrDefault(added => comparison(added, model));

                if (addedModel != null)
                {
                    AddedModels.Remove(addedModel);
                }

                return;
            }

            Model<T> updated = UpdatedModels.FirstOrDefault(m => m.ID.ToString().Equals(model.ID.ToString()));

            if (updated != null)
            {
                UpdatedModels.Remove(updated);
            }

            // A pending update for the same ID is cancelled since the delete supersedes it;
            // removals are not deduplicated.
            RemovedModels.Add(model);
        }
    }
}
