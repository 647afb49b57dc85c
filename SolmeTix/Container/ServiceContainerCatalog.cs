/*
 * A MEF catalog keyed by contract name, holding at most one part per name, so that adding a part
 * under an existing name replaces the old one. AddPart raises Changing with an AtomicComposition
 * and applies the change only when that composition completes, then raises Changed. Each change
 * goes through Reindex, which replaces the part query and the lazily built name dictionary with
 * new ones. GetExports uses that dictionary to narrow the candidate parts when the import names a
 * contract.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Linq;
using System.Linq.Expressions;
using System.Globalization;
using System.Text;
using SolmeTix.Utils;

namespace SolmeTix.Container
{
   internal class ServiceContainerCatalog : ComposablePartCatalog, INotifyComposablePartCatalogChanged, ICompositionElement
   {
      public ServiceContainerCatalog()
      {
         // Starting from an empty list keeps _index and _partsQuery non-null before the first
         // AddPart.
         Reindex(new List<PartDefinition>());
      }

      private void Reindex(List<PartDefinition> parts)
      {
         // The dictionary is built on first use from the list captured here, and Dictionary.Add
         // throws on a duplicate contract name; AddPart avoids this by dropping the old part under
         // the same name.
         _index = new LazyProperty<Dictionary<string, PartDefinition>>(() =>
         {
            var index = new Dictionary<string, PartDefinition>();
            foreach (var part in parts)
            {
               index.Add(part.ContractName, part);
            }
            return index;
         });

         _partsQuery = parts.AsQueryable();
      }

      public void AddPart(string contractName, Type exportType, ComposablePartDefinition definition)
      {
         ThrowIfDisposed();
         Guard.Null(() => contractName);
         Guard.Null(() => exportType);
         Guard.Null(() => definition);

         var newDef = new PartDefinition(contractName, exportType, definition);
         // added holds just the new part; removed holds the part previously registered under the
         // same name, if there is one.
         var added = Enumerable.Empty<ComposablePartDefinition>().Append(newDef);
         var removed = Enumerable.Empty<ComposablePartDefinition>();
         var index = _index.Value;

         var oldDef = index.FindOrDefault(contractName);
         if (oldDef != null)
         {
            removed = removed.Append(oldDef);
         }

         using (var scope = new AtomicComposition())
         {
            var eventArgs = new ComposablePartCatalogChangeEventArgs(added, removed, scope);
            // If a Changing handler throws, Complete is never reached and the part list stays as
            // it was.
            OnChanging(eventArgs);

            // The list is rebuilt only when the scope completes, never while Changing handlers are
            // still running.
            scope.AddCompleteAction(() =>
            {
               // Copying into a new list leaves the list behind the previous query untouched.
               var list = new List<PartDefinition>(InternalParts);
               list.Add(newDef);
               if (oldDef != null)
               {
                  list.Remove(oldDef);
               }
               Reindex(list);
            });

            scope.Complete();
         }

         // Changed is raised after the change is applied, and its event args carry no atomic
         // composition.
         OnChanged(new ComposablePartCatalogChangeEventArgs(added, removed, null));
      }

      /// <summary>
      /// Each export of each candidate part that satisfies the import's constraint yields one pair,
      /// so a part with two exports of which one matches contributes a single tuple.
      /// </summary>
      public override IEnumerable<Tuple<ComposablePartDefinition, ExportDefinition>> GetExports(ImportDefinition definition)
      {
         Guard.Null(() => definition);
         var candidates = GetCandidateParts(definition);
         // A null result means a named contract that is not registered, so there are no exports.
         if (candidates == null)
            return Enumerable.Empty<Tuple<ComposablePartDefinition, ExportDefinition>>();

         var exports = new List<Tuple<ComposablePartDefinition, ExportDefinition>>();
         foreach (var candidatePart in candidates)
         {
            foreach (var exportDef in candidatePart.ExportDefinitions)
            {
               if (definition.IsConstraintSatisfiedBy(exportDef))
               {
                  exports.Add(new Tuple<ComposablePartDefinition, ExportDefinition>(candidatePart, exportDef));
               }
            }
         }

         return exports;
      }

      private IEnumerable<ComposablePartDefinition> GetCandidateParts(ImportDefinition definition)
      {
         var contractName = definition.ContractName;
         // An import without a contract name makes every part a candidate.
         if (string.IsNullOrEmpty(contractName))
            return this.Parts;

         PartDefinition part = null;
         // The lookup is an exact key match with the dictionary's default string comparer.
         if (_index.Value.TryGetValue(contractName, out part))
            return Enumerable.Empty<ComposablePartDefinition>().Append(part);

         return null;
      }

      protected virtual void OnChanging(ComposablePartCatalogChangeEventArgs e)
      {
         if (Changing != null)
         {
            Changing(this, e);
         }
      }

      protected virtual void OnChanged(ComposablePartCatalogChangeEventArgs e)
      {
         if (Changed != null)
         {
            Changed(this, e);
         }
      }

      protected override void Dispose(bool disposing)
      {
         if (disposing)
         {
            // The flag is set only when disposing is true, and only AddPart checks it.
            _isDisposed = true;
         }

         base.Dispose(disposing);
      }

      private void ThrowIfDisposed()
      {
         if (_isDisposed)
            throw new InvalidOperationException("Object is disposed");
      }

      private IQueryable<PartDefinition> InternalParts
      {
         get
         {
            return _partsQuery;
         }
      }

      public override IQueryable<ComposablePartDefinition> Parts
      {
         // Each wrapper is exposed under the base ComposablePartDefinition type.
         get { return _partsQuery.Select(x => (ComposablePartDefinition)x); }
      }

      /// <summary>
      /// Pairs a wrapped definition with its contract name and export type, delegating part
      /// creation, imports, exports and metadata to the wrapped definition.
      /// </summary>
      private class PartDefinition : ComposablePartDefinition
      {
         private readonly ComposablePartDefinition _def;
         private readonly string _contractName;
         private readonly Type _type;

         public PartDefinition(string contractName, Type type, ComposablePartDefinition def)
         {
            _contractName = contractName;
            _type = type;
            _def = def;
         }

         public ComposablePartDefinition Definition
         {
            get
            {
               return _def;
            }
         }

         public string ContractName
         {
            get
            {
               return _contractName;
            }
         }

         public Type Type
         {
            get
            {
               return _type;
            }
         }

         public override ComposablePart CreatePart()
         {
            return _def.CreatePart();
         }

         public override IEnumerable<ExportDefinition> ExportDefinitions
         {
            get { return _def.ExportDefinitions; }
         }

         public override IEnumerable<ImportDefinition> ImportDefinitions
         {
            get { return _def.ImportDefinitions; }
         }

         public override IDictionary<string, object> Metadata
         {
            get { return _def.Metadata; }
         }
      }

      public event EventHandler<ComposablePartCatalogChangeEventArgs> Changed;

      public event EventHandler<ComposablePartCatalogChangeEventArgs> Changing;

      private string GetDisplayName()
      {
         // The catalog's runtime type followed by the parts summary from GetTypesDisplay.
         return "{0} Types='{1}'".FormatWith(this.GetType(), GetTypesDisplay());
      }

      private string GetTypesDisplay()
      {
         // With three parts the summary lists the first two as name:Type, then the culture's list
         // separator and " ...".
         var count = Parts.Count();
         if (count == 0)
         {
            return "Empty";
         }

         const int maxTypesToDisplay = 2;
         StringBuilder builder = new StringBuilder();

         // Only the first two parts are examined.
         var parts = Parts.Take(maxTypesToDisplay).OfType<PartDefinition>();
         foreach (var part in parts)
         {
            if (builder.Length > 0)
            {
               builder.Append(CultureInfo.CurrentCulture.TextInfo.ListSeparator);
               builder.Append(" ");
            }

            builder.Append(part.ContractName);
            builder.Append(":");
            builder.Append(part.Type);
         }

         if (count > maxTypesToDisplay)
         {
            builder.Append(CultureInfo.CurrentCulture.TextInfo.ListSeparator);
            builder.Append(" ...");
         }

         return builder.ToString();
      }

      string ICompositionElement.DisplayName
      {
         get { return GetDisplayName(); }
      }

      ICompositionElement ICompositionElement.Origin
      {
         // The catalog reports no origin element.
         get { return null; }
      }


      private LazyProperty<Dictionary<string, PartDefinition>> _index;
      private IQueryable<PartDefinition> _partsQuery;
      private bool _isDisposed;
   }
}
