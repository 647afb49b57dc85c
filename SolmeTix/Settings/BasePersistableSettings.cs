/*
 * Per-user string settings, persisted as IParameter rows in a named data store, with an in-memory
 * cache in front. The indexer's getter reads through the cache and loads missing names from rows
 * filtered by UserId. Its setter removes the stored row, adds a new one when the value is not
 * null, updates the cache and raises ParameterChanged. Clear deletes all of the user's rows, sets
 * their cached values to null and raises Reset. GetRepository creates or updates the store once
 * per instance before returning a repository.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolmeTix.Entities;
using System.ComponentModel.Composition;

namespace SolmeTix.Settings
{
   [InheritedExport(typeof(ISettings))]
   public abstract class BasePersistableSettings : IPersistableSettings
   {
      private Dictionary<string, string> _values = new Dictionary<string, string>();

      protected BasePersistableSettings()
      {
      }

      protected abstract Guid UserId { get; }
      public virtual string DataStoreName { get { return "UserSettings"; } }

      public string this[string parameterName]
      {
         get
         {
            // A name missing from _values is loaded from the first matching row, which gives null
            // when no row exists.
            return _values.FindOrAdd(parameterName, () =>
            {
               var userId = UserId;
               return GetRepository<IParameter>().Items
                  .Where(x => x.UserId == userId && x.ParameterName == parameterName)
                  .Select(x => x.ParameterValue).FirstOrDefault();
            });
         }
         set
         {
            var name = parameterName;
            var val = value;
            var userId = UserId;

            using (var mutation = UnitOfWork.Start())
            {
               // This read may itself load from the store; an unchanged value returns with no
               // writes and no event.
               if (this[name] == val)
                  return;

               var param = this.GetRepository<IParameter>().Items
                  .Where(x => x.UserId == userId && x.ParameterName == name)
                  .FirstOrDefault();
               if (param != null)
                  Repository<IParameter>.Remove(param);

               mutation.SubmitChanges();
            }

            using (var creation = UnitOfWork.Start())
            {
               // A null value leaves the cache holding null, and no row is added.
               _values[name] = val;

               if (val != null)
               {
                  this.GetRepository<IParameter>().Add(Type<IParameter>.Create.New(x =>
                  {
                     x.UserId = userId;
                     x.ParameterName = name;
                     x.ParameterValue = val;
                  }));
               }

               creation.SubmitChanges();
            }

            OnParameterChanged(name);
         }
      }

      public void Clear()
      {
         using (var operation = UnitOfWork.Start())
         {
            var userId = UserId;
            var parameters = GetRepository<IParameter>()
               .Items.Where(x => x.UserId == userId).ToArray();

            for (int i = 0; i < parameters.Length; i++)
            {
               // The cached values of the removed names become null, so later reads do not go back
               // to the store for them.
               _values[parameters[i].ParameterName] = null;
            }

            foreach (var parameter in parameters)
            {
               GetRepository<IParameter>().Remove(parameter);
            }

            operation.SubmitChanges();
         }

         // Reset is raised only after the removals are submitted.
         OnReset();
      }

      public event Action<string> ParameterChanged;
      public event Action Reset;

      protected virtual void OnReset()
      {
         if (Reset != null)
         {
            Reset();
         }
      }

      protected virtual void OnParameterChanged(string parameterName)
      {
         if (ParameterChanged != null)
         {
            ParameterChanged(parameterName);
         }
      }

      /// <summary>
      /// Per-instance flag, so each settings object checks its store once.
      /// </summary>
      private bool _isInitialized = false;

      IRepository<T> GetRepository<T>()
      {
         IDataStore store = PersistentModel.GetDataStore(DataStoreName);
         if (!_isInitialized)
         {
            if (!store.Exists)
            {
               store.Create();
            }
            try
            {
               // Check that database is compatable with data model
               // This cannot be relied to all time, so must be handled as an exception.
               using (ISession session = store.OpenSession())
               {
                  // Any() forces the query to run against the store, so a model mismatch surfaces
                  // here.
                  session.Repository<IParameter>().Items.Any();
               }
            }
            catch
            {
               store.Update();
            }

            // The flag is set even after Update, so the check is not repeated.
            _isInitialized = true;
         }
         // Repositories come from the current session for DataStoreName, not from the session used
         // for the check.
         return PersistentModel.CurrentSession.Repository<T>(DataStoreName);
      }
   }
}
